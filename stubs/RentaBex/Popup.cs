// Stand-in for the account-management SDK's popup base (RentaBex.Common.Plugin.UI.Popup): a panel that
// Show() makes visible and Hide() hides.
using UnityEngine;

namespace RentaBex.Common.Plugin.UI
{
    public class Popup : MonoBehaviour
    {
        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
