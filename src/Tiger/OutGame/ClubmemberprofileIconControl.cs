/*
 * A row component meant for a Clubmemberprofile, with club-style text fields and join and deny
 * buttons. It only stores the profile and never writes to any UI element.
 */
using Caltenex.WebNetwork;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
  public class ClubmemberprofileIconControl : MonoBehaviour, IDataHandler<Clubmemberprofile>
  {
    public Text clubName;
    public Text masterName;
    public Text oshimenName;
    public Text policy;
    public Text introduction;
    public Text memberCount;
    public Image clubMark;
    public Text rankingNum;
    public Text clubId;

    public ButtonAdapter joinButton;
    public ButtonAdapter denyButton;

    public Text recommend; //おすすめクラブ用の項目

    Clubmemberprofile _clubmemberprofile = null;

    void Start ()
    {

    }

    public Clubmemberprofile clubmemberprofile
    {
      get
      {
        return _clubmemberprofile;
      }
      set
      {
        _clubmemberprofile = value;
        if (_clubmemberprofile != null)
        {
        }
      }
    }

    /// <summary>
    /// Writes the backing field directly, so the property setter does not run.
    /// </summary>
    public void SetData(Clubmemberprofile clubmemberprofile)
    {
      _clubmemberprofile = clubmemberprofile;
    }
  }
}
