/*
 * Id follows the identity manager's ddNetId. The getter adopts that id whenever the cached value
 * is empty, or differs from a ddNetId that is not empty.
 */
using System;
using Assets.__ddNetVNext.Identity.IdentityManager;

public class AccountInformationHolder : zfMonoBehaviourSingleton<AccountInformationHolder>
{
    private Guid _id = Guid.Empty;

    #region Public Properties

    public Guid Id
    {
        get
        {
            if (_id == Guid.Empty ||
                (_id != zfMonoBehaviourSingleton<ddNetIdentityManagervNext>.Instance.ddNetId
                && zfMonoBehaviourSingleton<ddNetIdentityManagervNext>.Instance.ddNetId != Guid.Empty))
            {
                _id = zfMonoBehaviourSingleton<ddNetIdentityManagervNext>.Instance.ddNetId;
            }
            // With both ids empty, a random GUID is kept. That GUID, like a value given to the
            // setter, lasts only while ddNetId is empty or equal to it.
            if (_id == Guid.Empty)
            {
                _id = Guid.NewGuid();
            }
            return _id;
        }
        set
        {
            _id = value;
        }
    }

    #endregion
}
