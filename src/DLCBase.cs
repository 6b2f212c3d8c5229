using UnityEngine;

/// <summary>
/// One add-on sold in the store (ProductId). It activates only once paid: the DLC manager marks it
/// paid from the purchases the server has booked on the account.
/// </summary>
public abstract class DLCBase : MonoBehaviour
{
    public string ProductId;

    public bool Paid { get; private set; }
    public bool Active { get; private set; }

    public void SetPaid(bool paid)
    {
        Paid = paid;
        if (Paid && !Active)
        {
            Active = true;
            _DDNetLibs.Db.Log("DLC activated: " + ProductId);
            ActivateAction();
        }
    }

    protected abstract void ActivateAction();
}
