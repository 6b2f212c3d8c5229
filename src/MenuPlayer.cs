using UnityEngine;
using ddNet.BaseLogic.Profile;

public class MenuPlayer : MonoBehaviour {
    [HideInInspector]
    public bool Local;
    [HideInInspector]
    public string Name;
    [HideInInspector]
    public bool AI;
    [HideInInspector]
    public int AIId;
    [HideInInspector]
    public FriendInfo FriendInfo;
    public UnityEngine.UI.Text NameText;
    public UnityEngine.UI.RawImage Image;
    private string imageUrl;

    public void Init(bool local, bool ai, int aiId, string name, FriendInfo friendInfo, string profilepicurl) {
        // The texture is set whenever the download finishes, which may be after the other fields
        // have been set; a download that a later Init has replaced is not shown.
        imageUrl = profilepicurl;
        ProfileManagerBase.GetProfileImage(profilepicurl).Done(d => {
            if (imageUrl == profilepicurl)
                Image.texture = d;
        });

        Local = local;
        AI = ai;
        AIId = aiId;
        Name = name;
        FriendInfo = friendInfo;        

        NameText.text = name;
    }

    /// <summary>
    /// Copies only the data fields. The name label and picture in the target slot are not updated.
    /// </summary>
    public void ValueCopy(MenuPlayer target) {
        target.Local = Local;
        target.Name = Name;
        target.AI = AI;
        target.AIId = AIId;
        target.FriendInfo = FriendInfo;
    }
}
