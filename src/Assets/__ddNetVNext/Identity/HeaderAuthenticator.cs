/*
 * Supplies the Authorization header for a SignalR Core connection. StartAuthentication registers
 * or logs in through the identity manager, stores the token and raises the success or failure
 * event. PrepareRequest then copies the stored value onto each request.
 */
using UnityEngine;

using Promises;

using BestHTTP;
using BestHTTP.SignalRCore;


namespace Assets.__ddNetVNext.Identity
{
	public class HeaderAuthenticator : IAuthenticationProvider
	{
		public string at {get;set;}
		
		public event OnAuthenticationSuccededDelegate OnAuthenticationSucceded;
		public event OnAuthenticationFailedDelegate OnAuthenticationFailed;

		public bool IsPreAuthRequired { get { return true; } }

		public void StartAuthentication()
		{
			zfMonoBehaviourSingleton<Assets.__ddNetVNext.Identity.IdentityManager.ddNetIdentityManagervNext>._.RegisterOrLogin().Done(token =>
			{
				// The scheme prefix is stored with the token, so PrepareRequest can set the header
				// unchanged.
				at="bearer "+token;
				OnAuthenticationSucceded(this);
			}).Fail(error => 
			{
				OnAuthenticationFailed(this, error);
			});
		}

		public void PrepareRequest(HTTPRequest request)
		{
			Debug.Log("PrepareRequest: Authorization header set");
			request.SetHeader("Authorization", at);
		}
	}
}
