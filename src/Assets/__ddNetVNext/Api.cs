/*
 * Sends API commands as JSON over BestHTTP and returns a promise of a wrapped reply. Call first
 * gets an access token from the identity manager when authorization is requested, then hands off
 * to Execute. Execute builds the request, adds the bearer header and body, and turns the HTTP
 * callback into either a resolved reply or a rejection carrying an error string.
 */
using System;
using UnityEngine;

using Assets._DDNetLibs.Net;

using Promises;

using ddNet.Logic.Base.ddNetApiCommands;

using BestHTTP;


namespace Assets.__ddNetVNext
{
	public class Api
	{
		/// <summary>
		/// Builds and sends one request; the returned promise is settled from the BestHTTP
		/// completion callback.
		/// </summary>
		private static Promise<ApiReplyWrapper<RT>> Execute<RT, PT>(PT command, bool authorized, string accesstoken) where PT : ddNet.Logic.Base.ddNetApiCommands.IddNetApiCommandV2
																			where RT : EmptyApiReply, new()
		{
			var promise = new Deferred<ApiReplyWrapper<RT>>();

			// Map ddNet.Logic.Base.ddNetApiCommands.HttpVerb -> BestHTTP.HTTPMethods
			BestHTTP.HTTPMethods httpMethod;
			// Only POST, GET and PUT are supported; any other verb throws before a request is
			// created.
			if (command.HttpVerb == ddNet.Logic.Base.ddNetApiCommands.HttpVerb.POST)
				httpMethod = BestHTTP.HTTPMethods.Post;
			else if (command.HttpVerb == ddNet.Logic.Base.ddNetApiCommands.HttpVerb.GET)
				httpMethod = BestHTTP.HTTPMethods.Get;
			else if (command.HttpVerb == ddNet.Logic.Base.ddNetApiCommands.HttpVerb.PUT)
				httpMethod = BestHTTP.HTTPMethods.Put;
			else
				throw new System.Exception($"Unknown httpmethod: {command.HttpVerb}");

			// The URL is the configured base URL with the command path appended by plain
			// concatenation, with no separator added.
			var request = new HTTPRequest(new Uri(zfMonoBehaviourSingleton<ParameterHolder>.Instance.BaseUrl + command.Command), httpMethod, (originalRequest, response) =>
			{
				if (response != null && response.IsSuccess)
				{
					// Handle successful result
					var replywrapped = new RT();
					string errorMessage = string.Empty;
					try
					{
						replywrapped = JsonHelper.Deserialize<RT>(response.DataAsText);
					}
					catch (System.Exception e)
					{
						// If parsing throws, replywrapped keeps the default-constructed RT and its
						// Error is appended after this prefix; with an empty Error the rejection
						// holds only the prefix text.
						errorMessage = $"Deserialization Error:\n{e.Message}\nServer Error:\n";
					}
					errorMessage += replywrapped.Error;

					// Success needs both a clean parse and an empty Error field, so a
					// server-reported Error rejects even on an HTTP success.
					if (string.IsNullOrEmpty(errorMessage))
					{
						promise.Resolve(new ApiReplyWrapper<RT>() { Reply = replywrapped });
					}
					else
					{
						promise.Reject(new ApiReplyWrapper<RT>() { ErrorVNext = errorMessage });
					}
				}
				else
				{
					// Something went wrong
					var responsemessage = (response != null) ? response.Message : (originalRequest.Exception != null ? originalRequest.Exception.Message : originalRequest.State.ToString());

					// The error text comes from the response message, else the request exception,
					// else the request state name.
					promise.Reject(new ApiReplyWrapper<RT>() { ErrorVNext = responsemessage });
				}
			});

			if (authorized)
			{
				request.AddHeader("Authorization", "Bearer " + accesstoken);
			}
			
			// Only POST and PUT carry the serialized command as a UTF-8 JSON body; GET sends none.
			if (request.MethodType == BestHTTP.HTTPMethods.Post || request.MethodType == BestHTTP.HTTPMethods.Put)
			{		
				var postdata = JsonHelper.Serialize(command);

				byte[] replyBytes = new System.Text.UTF8Encoding().GetBytes(postdata);

				request.RawData = replyBytes;
			}

			// Content-Type is set on every request, including GETs without a body.
			request.SetHeader("Content-Type", "application/json; charset=UTF-8");
			request.Send();

			return promise.Promise();
		}

		// Standard Api call.
		// If authorized == true, a token is fetched automatically.
		public static Promise<ApiReplyWrapper<RT>> Call<RT, PT>(PT command, bool authorized = false) where PT : ddNet.Logic.Base.ddNetApiCommands.IddNetApiCommandV2
																	where RT : EmptyApiReply, new()
		{
			var promise = new Deferred<ApiReplyWrapper<RT>>();

			if (authorized)
			{
				zfMonoBehaviourSingleton<Identity.IdentityManager.ddNetIdentityManagervNext>.Instance.AccessToken().Done(at =>
				{
					Execute<RT, PT>(command, true, at).Done(wrapper => promise.Resolve(wrapper)).Fail(wrapper => promise.Reject(wrapper));
				}).Fail(error =>
				{
					// A token failure is rejected in the same wrapper shape as request failures,
					// so callers handle both alike.
					var rep = new ApiReplyWrapper<RT>() { ErrorVNext = error };
					promise.Reject(rep);
				});
			}
			else
			{
				Execute<RT, PT>(command, false, null).Done(wrapper => promise.Resolve(wrapper)).Fail(wrapper => promise.Reject(wrapper));
			}

			return promise.Promise();
		}
	}
	}
