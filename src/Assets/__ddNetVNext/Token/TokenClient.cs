/*
 * Posts a form to the token address and turns the JSON reply into a TokenResponse. The promise
 * resolves only when an access token could be built; otherwise it is rejected with the
 * TokenResponse carrying the error and its description. Both grants share Request, which adds the
 * client id and secret to every form. ToTokenInfo reads the token lifetimes from the reply,
 * counted from the moment it was handled.
 */
using System;
using System.Collections.Generic;
using Assets._DDNetLibs.Net;
using BestHTTP;
using ddNet.Logic.Base.Identity;
using JWT;
using Promises;

namespace Assets.__ddNetVNext.Token
{
    /// <summary>A token request's outcome: the tokens, or the server's error.</summary>
    public class TokenResponse
    {
        /// <summary>
        /// Set only on success; Request chooses between resolving and rejecting from this alone.
        /// </summary>
        public TokenInfo AccessToken { get; set; }
        public string Error { get; set; }
        public string ErrorDescription { get; set; }
    }

    /// <summary>
    /// OAuth2 token endpoint client: password and refresh-token grants, posted as a form. The
    /// account id is read from the access token's "sub" claim.
    /// </summary>
    public class TokenClient
    {
        private readonly string address;
        private readonly string clientId;
        private readonly string clientSecret;

        public TokenClient(string address, string clientId, string clientSecret)
        {
            this.address = address;
            this.clientId = clientId;
            this.clientSecret = clientSecret;
        }

        public Promise<TokenResponse> RequestResourceOwnerPasswordAsync(string user, string password, string scope)
        {
            return Request(new Dictionary<string, string> { { "grant_type", "password" }, { "username", user }, { "password", password }, { "scope", scope } });
        }

        public Promise<TokenResponse> RequestRefreshTokenAsync(string refreshToken)
        {
            return Request(new Dictionary<string, string> { { "grant_type", "refresh_token" }, { "refresh_token", refreshToken } });
        }

        private Promise<TokenResponse> Request(Dictionary<string, string> fields)
        {
            var def = new Deferred<TokenResponse>();
            var request = new HTTPRequest(new Uri(address), HTTPMethods.Post, (req, response) =>
            {
                var result = new TokenResponse();
                try
                {
                    if (response == null)
                    {
                        result.Error = "network_error";
                        // With no response at all, the description is the request's exception
                        // message, or its final state when there is no exception.
                        result.ErrorDescription = req.Exception != null ? req.Exception.Message : req.State.ToString();
                    }
                    else
                    {
                        // The body is parsed even for an error status, so the server's error
                        // fields can be read.
                        var reply = JsonHelper.Deserialize<Dictionary<string, object>>(response.DataAsText);
                        // A reply with an error field fails even when the status is a success.
                        if (!response.IsSuccess || reply.ContainsKey("error"))
                        {
                            // Without an error field the HTTP status message is used, and the
                            // description falls back to the error text.
                            result.Error = reply.ContainsKey("error") ? Convert.ToString(reply["error"]) : response.Message;
                            result.ErrorDescription = reply.ContainsKey("error_description") ? Convert.ToString(reply["error_description"]) : result.Error;
                        }
                        else
                        {
                            result.AccessToken = ToTokenInfo(reply);
                        }
                    }
                }
                catch (Exception e)
                {
                    // An unparsable body, or a success reply lacking access_token, expires_in or a
                    // valid sub claim, ends up here.
                    result.Error = "invalid_reply";
                    result.ErrorDescription = e.Message;
                }
                if (result.AccessToken != null)
                {
                    def.Resolve(result);
                }
                else
                {
                    // Rejections carry the TokenResponse so callers can read the error.
                    def.Reject(result);
                }
            });
            foreach (var field in fields)
            {
                request.AddField(field.Key, field.Value);
            }
            // Client id and secret go into the same form body, after the grant fields.
            request.AddField("client_id", clientId);
            request.AddField("client_secret", clientSecret);
            request.Send();
            return def.Promise();
        }

        private static TokenInfo ToTokenInfo(Dictionary<string, object> reply)
        {
            var accessToken = Convert.ToString(reply["access_token"]);
            // Reads the access token's JWT payload into a dictionary to get its sub claim, which
            // becomes the account id as a Guid.
            var claims = new JwtDecoder(new DefaultJsonSerializer(), new JwtBase64UrlEncoder()).DecodeToObject<Dictionary<string, object>>(accessToken);
            // One timestamp serves both expiries: with expires_in 3600 the access token expires an
            // hour after the reply was handled. A missing refresh_token_expires_in gives
            // DateTime.MinValue, and a missing refresh_token gives null.
            var now = DateTime.UtcNow;
            return new TokenInfo
            {
                ddNetId = new Guid(Convert.ToString(claims["sub"])),
                AccessToken = accessToken,
                RefreshToken = reply.ContainsKey("refresh_token") ? Convert.ToString(reply["refresh_token"]) : null,
                ExpiresOn = now.AddSeconds(Convert.ToDouble(reply["expires_in"])),
                RefreshTokenExpiresOn = reply.ContainsKey("refresh_token_expires_in") ? now.AddSeconds(Convert.ToDouble(reply["refresh_token_expires_in"])) : DateTime.MinValue,
            };
        }
    }
}
