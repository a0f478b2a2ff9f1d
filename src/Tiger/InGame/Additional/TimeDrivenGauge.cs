/*
 * A gauge that fills as a TimeCount runs down. It keeps the gauge amount equal to timer progress
 * times capacity. Time values are multiplied by FixedScale (1000) on entry, so the timer counts in
 * thousandths of a second. The gauge capacity is 1 × 1000. Initialize must run first, because it
 * sets both the capacity and the timer total that every conversion divides by.
 */
using brivovio;

namespace Tiger.InGame.Additional
{
public class TimeDrivenGauge
{
    private Gauge gauge = new Gauge();
    private TimeCount timer = new TimeCount();
    private TBFixedDecimal coolSecond = TBFixedDecimal.Zero;

    public TimeDrivenGauge() {}

    public TBFixedDecimal Capacity
    {
        get { return gauge.Capacity; }
    }

    public TBFixedDecimal Amount
    {
        get { return gauge.Amount; }
    }

    public TBFixedDecimal Normalized
    {
        get { return gauge.Normalized; }
    }

    public bool IsFull
    {
        get { return gauge.IsFull; }
    }

    public TBFixedDecimal TotalTime
    {
        get { return timer.Total; }
    }

    /// <summary>
    /// Rounds the time left up to whole seconds, capped at the total seconds. With a total of 5000
    /// and 3200 left, this gives the whole-second part 3 plus 1, so 4. An empty timer returns 0.
    /// </summary>
    public int GetTimeLeft()
    {
        if ( TBFixedDecimal.Zero >= timer.Left )
            return 0;

        return TBMath.Min( ( timer.Left / FixedScale ).GetInt() + 1, ( timer.Total / FixedScale ).GetInt() );
    }

    public void Initialize( TBFixedDecimal coolTime )
    {
        coolSecond = coolTime * FixedScale;
        gauge.Initialize( TBFixedDecimal.One * FixedScale );
        timer.Set( coolSecond );
    }

    public void Reset()
    {
        gauge.Set( TBFixedDecimal.Zero );
        timer.Reset();
    }

    /// <summary>
    /// The seconds go through SecondToAmount and back through AmountToSecond inside Charge, so the
    /// timer moves by savingSecond × 1000. For example, with a cool time of 5 (total 5000, capacity
    /// 1000), 0.5s becomes 500, an amount of 100, which leaves 4500 on the timer and a gauge of
    /// 100.
    /// </summary>
    public void ClockForward( TBFixedDecimal savingSecond )
    {
        if ( true == IsFull )
            return;

        TBFixedDecimal addAmount = SecondToAmount( savingSecond * FixedScale );
        Charge( addAmount );
    }

    public void Charge( TBFixedDecimal addAmount )
    {
        if ( true == IsFull )
            return;

        TBFixedDecimal addSecond = AmountToSecond( addAmount );
        timer.ClockForward( addSecond );
        // Reaching zero snaps the gauge to exactly full, which sets IsFull and makes later charges
        // return early.
        if ( TBFixedDecimal.Zero >= timer.Left )
        {
            gauge.Set( gauge.Capacity );
            timer.ForceTimeOver();
        }
        else
        {
            gauge.Set( timer.GetProgress() * gauge.Capacity );
        }
    }

    /// <summary>
    /// The timer is left at zero, so the next Charge fills the gauge right away. Reset is what
    /// restarts the countdown from the total.
    /// </summary>
    public void Lose()
    {
        gauge.Set( TBFixedDecimal.Zero );
        timer.ForceTimeOver();
    }

    private TBFixedDecimal SecondToAmount( TBFixedDecimal second )
    {
        TBFixedDecimal amountPerSecond = gauge.Capacity / timer.Total;
        return second * amountPerSecond;
    }

    private TBFixedDecimal AmountToSecond( TBFixedDecimal amount )
    {
        TBFixedDecimal amountPerSecond = gauge.Capacity / timer.Total;
        return amount / amountPerSecond;
    }

    static readonly TBFixedDecimal FixedScale = new TBFixedDecimal( 1000 );
}
}
