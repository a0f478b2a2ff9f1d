/*
 * Scrolls a ring of equal-width background blocks along local z and recycles them so the strip
 * never ends. Initialize lays the blocks end to end and records the head and tail blocks and where
 * the two ends are. Update moves every block by speed times direction times frame time. When the
 * head block passes the head end it is moved behind the tail; when the tail block passes the tail
 * end it is moved in front of the head.
 */
using UnityEngine;

namespace Tiger.InGame {
/// <summary>
/// マップ背景をスクロールさせる
/// </summary>

public class MapScroll : MonoBehaviour {
    [SerializeField]
    private Transform[] loopBlocks=null;      // ループさせているブロック
    /// <summary>
    /// The head and tail indexes always name neighbouring array entries, with the tail one after
    /// the head, wrapping round.
    /// </summary>
    private int headBlockIndex;                 // 先頭に置いたブロックのブロック番号
    private int tailBlockIndex;                 // 末尾に置いたブロックのブロック番号
    private Transform headBlock;                // 先頭に置いたブロック
    private Transform tailBlock;                // 末尾に置いたブロック
    private float sumLength;                // ブロック配列の長さの合計
    private float headEnd;                   // 配列の先頭側端
    private float tailEnd;                   // 配列の末尾側端
    
    [SerializeField]
    private float blockWidth = 100f;             // ブロック幅
    [SerializeField]
    private float speed=10;                    // 移動速度
    private Vector3 connectDirection = Vector3.forward;  // 連結する方向
    public float Speed {
        get { return speed; }
        set { speed = value; }
    }
    public float Direction { get; set; }

    // 加算する位置の方向と量を算出する
    public Vector3 CalculateMoveForce(float elapsedSecond) {
        // Gives the movement the blocks would make over the given seconds. For example, direction
        // 1, speed 10 and 0.5 s give (0, 0, 5).
        return connectDirection * speed * Direction * elapsedSecond;
    }
    
    /// <summary>
    /// 自分が持っているブロックの読み取り
    /// </summary>
    /// <param name="dstTo"></param>
    public void CutOffBlocks(Transform[] dstTo) {
        // Copies the blocks into dstTo by index and unparents each one. Any extra slots get null.
        if(null == dstTo) return;

        for (int i=0; i<dstTo.Length; i++) {
            if (i < loopBlocks.Length) {
                dstTo[i] = loopBlocks[i];
                dstTo[i].SetParent(null);
            }
            else {
                dstTo[i] = null;
            }
        }
    }

    private void Update() {
        // 一フレームで移動する距離
        float speedOffset = Time.deltaTime * speed * Direction;
        // Frames with no real movement, such as zero speed or direction, also skip the recycling
        // checks.
        if( Mathf.Epsilon > Mathf.Abs(speedOffset) ) return;

        // 各ブロックを移動させる
        for(int i=0;i<loopBlocks.Length;i++) {
            loopBlocks[i].localPosition += connectDirection * speedOffset;
        }

        // 回収判定
        if(IsOverHead()) {
            // Moving the head block by sumLength places it one width behind the old tail.
            headBlock.localPosition -= connectDirection * sumLength;
            ForwardToBack();
            ApplyBlock();
        } else if(IsOverTail()) {
            tailBlock.localPosition += connectDirection * sumLength;
            BackToForward();
            ApplyBlock();
        }
    }

    /// <summary>
    /// Direction and speed are stored even when no blocks are given; the layout step runs only when
    /// there is a block array.
    /// </summary>
    public void Initialize(float direction, float speed, uint frontBlockNum, params Transform[] loopBlocks) {
        Direction = direction;
        this.speed = speed;
        this.loopBlocks = loopBlocks;

        if (null != this.loopBlocks) {
            Initialize(frontBlockNum);
        }
    }

    /// <summary>
    /// 初期化する
    /// </summary>
    /// <param name="frontBlockNum">前に広げる数</param>
    public void Initialize(uint frontBlockNum = 0) {

        // Trace with 4 blocks, width 100 and frontBlockNum 1: head index 1, tail index (1 + 4 + 1)
        // % 4 = 2, sumLength 400, headEnd 100, tailEnd -300. The loop then puts block 2 at z -300,
        // block 3 at -200, block 0 at -100 and block 1 at 0.
        headBlockIndex = (int)frontBlockNum           % loopBlocks.Length;         // 一番前に行くブロック
        tailBlockIndex = (int)(headBlockIndex + loopBlocks.Length+1) % loopBlocks.Length; // 一番後ろに行くブロック
        ApplyBlock();

        sumLength = (loopBlocks.Length)*blockWidth;                                                       // ブロックすべての合計長さ
        headEnd   = frontBlockNum*blockWidth;                                             // 先頭側端
        tailEnd   = headEnd - sumLength;                                                  // 末端
        Vector3 addPos = connectDirection * tailEnd;

        // 順番でブロックを並べる
        for(int i=0; i < loopBlocks.Length; i++) {
            // Positions are written along connectDirection, which is forward, so the z checks
            // below read the same axis.
            loopBlocks[(i + tailBlockIndex) % loopBlocks.Length].localPosition = connectDirection*blockWidth*i + addPos;
        }
    }

    /// <summary>
    /// 指定ブロックが表示領域を超えている
    /// </summary>
    /// <returns>超えているか</returns>
    private bool IsOverHead() {
        // In the example, with positive direction, block 1 reaches headEnd after 100 units of
        // travel, jumps back 400 to -300 and becomes the tail.
        return  headBlock.localPosition.z >= headEnd;
    }

    /// <summary>
    /// 指定ブロックが表示領域を超えている
    /// </summary>
    /// <returns>超えているか</returns>
    private bool IsOverTail() {
        return  tailBlock.localPosition.z <= tailEnd;
    }

    /// <summary>
    /// フォワードからバックに回収タイミングを引き継ぐ
    /// </summary>
    private void ForwardToBack() {
        tailBlockIndex = headBlockIndex;
        // Adding the length before the modulo keeps the index non-negative; for four blocks, 0
        // steps back to 3.
        headBlockIndex = (headBlockIndex-1 + loopBlocks.Length) % loopBlocks.Length;
    }

    /// <summary>
    /// バックからフォワードに回収タイミングを引き継ぐ
    /// </summary>
    private void BackToForward() {
        headBlockIndex = tailBlockIndex;
        tailBlockIndex = (tailBlockIndex+1) % loopBlocks.Length;
    }

    /// <summary>
    /// 先頭と末尾のブロックを番号から反映する
    /// </summary>
    private void ApplyBlock() {
        tailBlock = loopBlocks[tailBlockIndex];
        headBlock = loopBlocks[headBlockIndex];
    }
}
}
