/*
 * Manages the player's sign-in for the online service: it holds the current token info, stores it
 * as JSON in PlayerPrefs, and hands out a usable access token on request. RegisterOrLogin is the
 * entry point: it first runs an optional external account login, then either reuses a stored token
 * or shows the login and registration panel, and on success calls LPManager.Login. AccessToken
 * returns the held token while it has more than five minutes left; otherwise it tries the refresh
 * token, then the user name and password, and prompts for those when they are missing. Init must
 * run before any token request because it builds the token client. Logout clears the credentials
 * and resets the online games, achievements and related managers.
 */
namespace Assets.__ddNetVNext.Identity.IdentityManager
{
    using ddNet.Logic.Base.Identity;
    using Promises;
    using System;
    using System.Linq;
    using Newtonsoft.Json;
    using UnityEngine;
    using Assets.__ddNetVNext.Token;
    using ddNet.BaseLogic.ddNetApiCommands_v2;
    using ddNet.BaseLogic.ddNetApiCommands_v2.Replys;
    using RentaBex.AccountManagement.Samples.Views;

    public class ddNetIdentityManagervNext : zfMonoBehaviourSingleton<ddNetIdentityManagervNext>
    {
        /// <summary>
        /// Throttle stamp for the version check in AccessToken; MinValue lets the first call
        /// through.
        /// </summary>
        private DateTime lastVersionCheck = DateTime.MinValue;
        private TimeSpan versionCheckTimeSpan = TimeSpan.FromMinutes(5);
        #region Fields
        /// <summary>
        /// Backing field; assign through CurrentTokenInfo so the last known ddNetId is persisted.
        /// </summary>
        private ddNet.Logic.Base.Identity.TokenInfo _currentTokenInfo;
        public bool DisableSteam = false;
        private ddNet.Logic.Base.ddNetApiCommands.CheckVersionApiCommand verscommand;
        private TokenClient tokenClient;
        /// <summary>
        /// When true, AccessToken rejects at once without touching any token.
        /// </summary>
        private bool wrongVersion;

        #endregion

        #region Private Properties
        /// <summary>
        /// PlayerPrefs key names; in testing mode Init appends a random suffix, so every run starts
        /// with empty keys.
        /// </summary>
        private string playerPrefsUserId = "vnext_credid";
        private string playerPrefsToken = "vnext_credtoken";
        /// <summary>
        /// Key for the last non-empty ddNetId. The CurrentTokenInfo setter writes it and
        /// GetLatestddNetUser reads it.
        /// </summary>
        private const string latesddNetUserInfo = "latestddNetUserInfo";
        /// <summary>
        /// Every assignment, null included, calls SaveLatestddNetUserInfoToDisk. That call only
        /// writes a non-empty id, so clearing the token keeps the last id on disk. The token itself
        /// is written separately by SaveAccessTokenToPlayerPrefs.
        /// </summary>
        public ddNet.Logic.Base.Identity.TokenInfo CurrentTokenInfo
        {
            get
            {
                return _currentTokenInfo;
            }
            set
            {
                _currentTokenInfo = value;
                SaveLatestddNetUserInfoToDisk();
                if (_currentTokenInfo != null)
                {
                    global::_DDNetLibs.Db.Log("Current ddNetId: " + _currentTokenInfo.ddNetId);
                }
            }
        }

        private string UserPrincipalName { get; set; }
        /// <summary>
        /// Held only in memory: SaveCredentialsToPlayerPrefs stores the user id but never the
        /// password. After a restart it is null, so the credential path shows the login panel.
        /// </summary>
        private string Password { get; set; }
        #endregion
        #region Public Properties
        public string MyUserName { get { return UserPrincipalName; } }

        /// <summary>
        /// Guid.Empty while no token is held.
        /// </summary>
        public Guid ddNetId
        {
            get
            {
                if (CurrentTokenInfo != null)
                    return CurrentTokenInfo.ddNetId;
                return Guid.Empty;
            }
        }

        #endregion
        public bool CreateAlwaysNewUserForTesting = false;
        /// <summary>
        /// Created once per instance and appended to both key names by Init in testing mode.
        /// </summary>
        private string randomIdForTesting = Guid.NewGuid().ToString();


        public string GamePrefix { get; set; }

        #region Public Interface
        public void Init()
        {
            // Resets the throttle so the first AccessToken after Init passes the version-check
            // window.
            lastVersionCheck = DateTime.MinValue;
            versionCheckTimeSpan = TimeSpan.FromMinutes(5);

            // Testing mode suffixes the keys and deletes them, so RegisterOrLogin finds no stored
            // token and registers a fresh account.
            if (CreateAlwaysNewUserForTesting)
            {
                playerPrefsUserId += randomIdForTesting;
                playerPrefsToken += randomIdForTesting;

                PlayerPrefs.DeleteKey(playerPrefsUserId);
                PlayerPrefs.DeleteKey(playerPrefsToken);

                PlayerPrefs.SetString("ProfileName", "Local Player");
            }

            // Restores only the user name; Password stays null until the panel or a registration
            // supplies it.
            ReadUserPrincipalNameFromPlayerPrefs();

            // The token endpoint URL is BaseUrl with TokenEndpoint appended; all later token
            // requests use this client.
            tokenClient = new TokenClient(
                zfMonoBehaviourSingleton<ParameterHolder>.Instance.BaseUrl + zfMonoBehaviourSingleton<ParameterHolder>.Instance.TokenEndpoint,
                zfMonoBehaviourSingleton<ParameterHolder>.Instance.ClientId,
                zfMonoBehaviourSingleton<ParameterHolder>.Instance.ClientSecret);
        }
        /// <summary>
        /// Resolves with null when the ParameterHolder flag is off, so RegisterOrLogin still
        /// continues; otherwise it forwards the outcome of AccountManagementView.Login.
        /// </summary>
        public Promise<string> RegisterOrLogin_Asmodee()
        {
            Deferred<string> def = new Deferred<string>();
            if(zfMonoBehaviourSingleton<ParameterHolder>.instance.IsAsmodee)
            {
                zfMonoBehaviourSingleton<AccountManagementView>.Instance.Login().Done(s => def.Resolve(s)).Fail(s => def.Reject(s));
            }
            else
            {
                def.Resolve(null);
            }
            return def.Promise();
        }

        /// <summary>
        /// Resource-owner password grant using the held user name and password; the offline_access
        /// scope asks for a refresh token next to the access token.
        /// </summary>
        private Promise<string> AcquireAccessTokenByUserNameAndPassword()
        {
            Deferred<string> def = new Deferred<string>();
            global::_DDNetLibs.Db.Log("UserPricipalName: " + UserPrincipalName);
            string email = UserPrincipalName;
            string pw = Password;
            tokenClient.RequestResourceOwnerPasswordAsync(email, pw, "offline_access " + zfMonoBehaviourSingleton<ParameterHolder>.Instance.GameApi)
                .Done((response) =>
                {
                    // The setter stores the new token in memory and the next line persists it, so
                    // AccessToken and OnEnable can find it.
                    CurrentTokenInfo = response.AccessToken;
                    SaveAccessTokenToPlayerPrefs();
                    def.Resolve(CurrentTokenInfo.AccessToken);
                })
                .Fail((response) =>
                {
                    // Deletes the stored user id and token, so the next RegisterOrLogin takes the
                    // no-token path; the in-memory user name and password are kept.
                    ClearPlayerPrefData();
                    def.Reject(response.ErrorDescription);
                });
            return def.Promise();
        }
        /// <summary>
        /// In normal mode the panel takes three callbacks: login stores the entered credentials and
        /// resolves without a token (the caller then calls AccessToken), cancel rejects, and
        /// register creates an account. Testing mode skips the panel and registers a random
        /// account.
        /// </summary>
        private Promise<string> RegisterDeviceFromPC()
        {
            Deferred<string> def = new Deferred<string>();
            if (!CreateAlwaysNewUserForTesting)
            {
                zfMonoBehaviourSingleton<LoginPanel>.Instance.Init((email, password) =>
                {
                    SaveCredentialsToPlayerPrefs(email, password);
                    def.Resolve();
                }, () =>
                {
                    def.Reject(I2.Loc.ScriptLocalization.Get("Cancel"));
                }
                , (email, password) =>
                {

                    RegisterAccountCommand command = new RegisterAccountCommand()
                    {
                        Account = new ddNet.BaseLogic.Identity.ddNetAccountBase()
                        {
                            Email = email,
                            Password = password
                        },
                        GamePrefix = zfMonoBehaviourSingleton<ParameterHolder>.Instance.Prefix
                    };

                    RegisterNewUserWithMailDoWork(command, def);
                });
            }
            else
            {
                // Random email and password; AlwaysNewUser makes RegisterNewUserWithMailDoWork
                // take the password from the reply.
                RegisterAccountCommand command = new RegisterAccountCommand()
                {
                    Account = new ddNet.BaseLogic.Identity.ddNetAccountBase()
                    {
                        Password = Guid.NewGuid().ToString(),
                        Email = Guid.NewGuid() + "@testplayers.example"
                    },
                    AlwaysNewUser = true,
                    GamePrefix = zfMonoBehaviourSingleton<ParameterHolder>.Instance.Prefix
                };
                RegisterNewUserWithMailDoWork(command, def);
            }
            return def.Promise();
        }
        /// <summary>
        /// On success it stores the reply's email with the chosen password and logs in, so def
        /// resolves with an access token. On failure it rejects with the server error.
        /// </summary>
        private void RegisterNewUserWithMailDoWork(RegisterAccountCommand command, Deferred<string> def)
        {
            Api.Call<RegisterAccountReply, RegisterAccountCommand>(command).Done(wrapper =>
            {
                string pw;
                if (command.AlwaysNewUser)
                    pw = wrapper.Reply.Account.Password;
                else
                    pw = command.Account.Password;
                SaveCredentialsToPlayerPrefs(wrapper.Reply.Account.Email, pw);
                AcquireAccessTokenByUserNameAndPassword().Done(s => def.Resolve(s)).Fail(s => def.Reject(s));
            })
            .Fail(wrapper =>
            {
                def.Reject(wrapper.ErrorVNext);
            });
        }

        /// <summary>
        /// The Done and Fail handlers attached to the returned promise run for every outcome.
        /// Success calls LPManager.Login; failure shows the error in a blocking dialog with an Ok
        /// button.
        /// </summary>
        public Promise<string> RegisterOrLogin()
        {
            Deferred<string> def = new Deferred<string>();
            RegisterOrLogin_Asmodee().Done((asmodeeEmail) =>
            {
                // A stored token is parsed and handed to AccessToken, which refreshes it or falls
                // back to credentials when it is close to expiry.
                if (PlayerPrefs.HasKey(playerPrefsToken))
                {
                    global::_DDNetLibs.Db.Log("has accesstoken");
                    ddNet.Logic.Base.Identity.TokenInfo tf = null;
                    string str = PlayerPrefs.GetString(playerPrefsToken);
                    try
                    {
                        tf = JsonConvert.DeserializeObject<ddNet.Logic.Base.Identity.TokenInfo>(str);
                    }
                    catch
                    {
                        // On bad JSON, tf stays null and is assigned below. AccessToken then goes
                        // straight to the user name and password.
                        ClearPlayerPrefData();
                    }
                    CurrentTokenInfo = tf;
                    AccessToken().Done(t =>
                    {
                        zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                        global::_DDNetLibs.Db.Log("RegisterOrLogin.AccessToken().Done"); 
                        // Resolves with CurrentTokenInfo.AccessToken; each successful AccessToken
                        // path leaves the returned token there.
                        def.Resolve(CurrentTokenInfo.AccessToken);
                    })
                    .Fail(err =>
                    {
                        zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                        global::_DDNetLibs.Db.Log("RegisterOrLogin.AccessToken().Fail : " + err); 
                        def.Reject("Error: " + err);
                    });
                }
                else
                {
                    global::_DDNetLibs.Db.Log("No Key, register device");
                    // With no stored token the player signs in or registers through the panel.
                    ClearPlayerPrefData();
                    RegisterOrLogin_PCWP(def);
                }
            }).Fail(s =>
            {
                def.Reject("Error: " + s);
            });
            Promise<string> prome = def.Promise();
            prome.Done(s =>
            {
                global::_DDNetLibs.Db.Log("RegisterOrLogin Success, Start Longpolling");
                zfMonoBehaviourSingleton<LPManager>.Instance.Login();
            }).Fail(s =>
            {
                global::_DDNetLibs.Db.Log("RegisterOrLogin Error: " + s);
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(s, I2.Loc.ScriptLocalization.Get("Ok"), () =>
                {
                    return;
                }, 0, true);
            });
            return prome;
        }
        /// <summary>
        /// Shows a cancellable blocker, runs RegisterDeviceFromPC, then calls AccessToken for the
        /// actual token. CurrentTokenInfo was cleared just before, so AccessToken takes the
        /// credential path with the credentials the panel just stored. Every exit hides the
        /// blocker.
        /// </summary>
        private void RegisterOrLogin_PCWP(Deferred<string> def)
        {
            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Registering new Account"), I2.Loc.ScriptLocalization.Get("Cancel"), () =>
            {
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                // Cancel rejects def here, but the panel flow keeps running; any later Resolve or
                // Reject on the settled deferred does not change the outcome.
                def.Reject("Cancel");
                return;
            }, 0, false);

            RegisterDeviceFromPC()
            .Done(s =>
            {
                global::_DDNetLibs.Db.Log("RegisterOrLogin, PC/WP.Done()=>");
                AccessToken().Done(r =>
                {
                    global::_DDNetLibs.Db.Log("AccessToken().Done(() =>, PC/WP");
                    zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                    def.Resolve(r);
                })
                .Fail(r1 =>
                {
                    zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                    global::_DDNetLibs.Db.Log("AccessToken().Fail(() =>, PC/WP: " + r1);
                    def.Reject(r1);
                });
            }).Fail(s1 =>
            {
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                global::_DDNetLibs.Db.Log("AccessToken().Fail(() =>, PC/WP: " + s1);
                def.Reject(s1);
            });
        }


        /// <summary>
        /// True only if the expiry is more than five minutes away. Example: now 12:00 UTC and
        /// expiry 12:04 UTC gives 12:05 &lt; 12:04, which is false, so the token counts as expired.
        /// </summary>
        private bool CheckTokenTimeValid(DateTime tocheck)
        {
            return DateTime.UtcNow + TimeSpan.FromMinutes(5) < tocheck.ToUniversalTime();
        }
        /// <summary>
        /// True while the access token or the refresh token has more than five minutes left, so a
        /// token can be handed out or a refresh attempted.
        /// </summary>
        public bool CheckAccessTokenValid()
        {
            if (CurrentTokenInfo != null)
            {
                global::_DDNetLibs.Db.Log("CurrentUTC: " + DateTime.UtcNow + Environment.NewLine +
                "Accesstoken valid until: " + CurrentTokenInfo.ExpiresOn.ToUniversalTime() + Environment.NewLine +
                "Refresh valid until: " + CurrentTokenInfo.RefreshTokenExpiresOn.ToUniversalTime());
                global::_DDNetLibs.Db.Log("AccessToken not null");
                if (CheckTokenTimeValid(CurrentTokenInfo.ExpiresOn) || CheckTokenTimeValid(CurrentTokenInfo.RefreshTokenExpiresOn))
                {
                    return true;
                }
            }
            global::_DDNetLibs.Db.Log("Accesstoken not valid.");
            return false;
        }

        /// <summary>
        /// Uses a 30-second margin, in UTC like CheckTokenTimeValid.
        /// </summary>
        public bool CheckCurrentBearerTokenValid()
        {
            if (CurrentTokenInfo != null)
                return DateTime.UtcNow + TimeSpan.FromSeconds(30) < CurrentTokenInfo.ExpiresOn.ToUniversalTime();
            return false;
        }
        /// <summary>
        /// Tries in order: the version flag, the held token if it is still valid, the refresh
        /// token, then user name and password. A refresh failure falls through to credentials, not
        /// to rejection.
        /// </summary>
        public Promise<string> AccessToken()
        {
            global::_DDNetLibs.Db.Log("AccessToken()");
            Deferred<string> def = new Deferred<string>();
            if (wrongVersion)
            {
                def.Reject("You need to update your client to play online");
                return def.Promise();
            }
            if (CurrentTokenInfo != null)
            {
                global::_DDNetLibs.Db.Log("CurrentUTC: " + DateTime.UtcNow + Environment.NewLine +
                    "Accesstoken valid until: " + CurrentTokenInfo.ExpiresOn.ToUniversalTime() + Environment.NewLine +
                    "Refresh valid until: " + CurrentTokenInfo.RefreshTokenExpiresOn.ToUniversalTime());

                if (CheckTokenTimeValid(CurrentTokenInfo.ExpiresOn))
                    def.Resolve(CurrentTokenInfo.AccessToken);
                else
                {
                    // The refresh runs even if the refresh token's own expiry has passed; the
                    // server's answer decides.
                    AcquireAccessTokenByRefreshToken().Done(s => def.Resolve(s))
                        .Fail(r =>
                            AquireAccessTokenByUserCredentialsDoWork().Done(s => def.Resolve(s)).Fail(s => def.Reject(s))
                        );
                }
            }
            else
            {
                AquireAccessTokenByUserCredentialsDoWork().Done(s => def.Resolve(s))
                    .Fail(s => def.Reject(s));
            }
            Promise<string> prome = def.Promise();
            // On any failure, long polling is stopped and a login-error dialog is shown; success
            // starts it again through LPManager.Login.
            prome.Fail(r =>
            {
                zfMonoBehaviourSingleton<LPManager>.Instance.Logout();
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("NotificationLoginError"), I2.Loc.ScriptLocalization.Get("Ok"), () =>
                {
                    return;
                }, 0, false);
            });
            prome.Done(() =>
            {
                zfMonoBehaviourSingleton<LPManager>.Instance.Login();
            });

            if (DateTime.Now - lastVersionCheck > versionCheckTimeSpan)
            {
                lastVersionCheck = DateTime.Now;
                prome.Done(() =>
                {
                });
            }
            // Returns the same deferred's promise as prome, so callers see the same outcome the
            // handlers above react to.
            return def.Promise();
        }
        private Promise<string> AquireAccessTokenByUserCredentialsDoWork()
        {
            Deferred<string> def = new Deferred<string>();
            AquireAccessTokenByUserCredentialsDoWork_PCWP(def);
            return def.Promise();
        }

        /// <summary>
        /// Prompts for credentials when none are held, else logs in with them and then reruns
        /// AccessToken to return the fresh token.
        /// </summary>
        private void AquireAccessTokenByUserCredentialsDoWork_PCWP(Deferred<string> def)
        {
            global::_DDNetLibs.Db.Log("AcquireAccessToken, WP start");
            // The blocker's Cancel rejects with "User Cancel". The success path below hides it
            // once AccessToken completes.
            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Login"), "Cancel", () =>
            {
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                def.Reject("User Cancel");
                return;
            }, 7, false);
            // With either value missing, the panel collects them. The recursive call then has
            // both, so it takes the login branch. Cancelling runs a full Logout.
            if (string.IsNullOrEmpty(UserPrincipalName) || string.IsNullOrEmpty(Password))
            {
                zfMonoBehaviourSingleton<LoginPanel>.Instance.Init((email, password) =>
                {
                    SaveCredentialsToPlayerPrefs(email, password);
                    AquireAccessTokenByUserCredentialsDoWork().Done(reply =>
                    {
                        def.Resolve(reply);
                    }).Fail(reply =>
                    {
                        def.Reject(reply);
                    });
                }, () =>
                {
                    Logout();
                    def.Reject("Cancel");
                });
            }
            else
            {
                // After logging in, AccessToken runs again. CurrentTokenInfo now holds the fresh
                // token, so it normally resolves at the validity check without another request.
                AcquireAccessTokenByUserNameAndPassword().Done(r =>
                {
                    global::_DDNetLibs.Db.Log("AcquireAccessTokenByUserNameAndPassword, WP done");
                    AccessToken().Done(s =>
                    {
                        global::_DDNetLibs.Db.Log("AcquireAccessTokenByUserNameAndPassword.AccessToken, WP done");
                        zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                        def.Resolve(s);
                    }).Fail(s =>
                    {
                        global::_DDNetLibs.Db.Log("AcquireAccessTokenByUserNameAndPassword.AccessToken, WP Fail");
                        zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                        def.Reject("AcquireAccessTokenByUserNameAndPassword.AccessToken, WP Fail. Inner Error:" + s);
                    });
                }).Fail(error =>
                {
                    global::_DDNetLibs.Db.Log("AcquireAccessTokenByUserNameAndPassword, WP fail");
                    def.Reject(error);
                });
            }
        }

        /// <summary>
        /// The user id goes to PlayerPrefs, while the password is kept only in memory.
        /// </summary>
        private void SaveCredentialsToPlayerPrefs(string id, string pw)
        {
            PlayerPrefs.SetString(playerPrefsUserId, id);
            Password = pw;
            UserPrincipalName = id;
        }

        private void ReadUserPrincipalNameFromPlayerPrefs()
        {
            // Null when the key is absent, which sends the credential path to the login panel.
            UserPrincipalName = PlayerPrefs.GetString(playerPrefsUserId, null);
        }

        private void SaveAccessTokenToPlayerPrefs()
        {
            // Does nothing when no token is held; deleting the stored token is left to
            // ClearPlayerPrefData and RemoveAllCredentialsFromPlayerPrefs.
            if (CurrentTokenInfo != null)
            {
                string s = JsonConvert.SerializeObject(CurrentTokenInfo);
                PlayerPrefs.SetString(playerPrefsToken, s);
                Debug.Log("Save Accesstoken to playerprefs");
            }
        }
        /// <summary>
        /// Deletes only the token key; the stored user id stays in PlayerPrefs.
        /// </summary>
        public void RemoveAllCredentialsFromPlayerPrefs()
        {
            CurrentTokenInfo = null;
            UserPrincipalName = Password = null;
            PlayerPrefs.DeleteKey(playerPrefsToken);
        }
        /// <summary>
        /// Changes only the in-memory token; the stored JSON keeps its old dates unless it is saved
        /// again. AccessToken then skips the held token and tries a refresh, and
        /// CheckAccessTokenValid returns false.
        /// </summary>
        public void RemoveRefreshAndAccessTokenFromPlayerPrefs()
        {
            if (CurrentTokenInfo != null)
            {
                CurrentTokenInfo.ExpiresOn = DateTime.MinValue;
                CurrentTokenInfo.RefreshTokenExpiresOn = DateTime.MinValue;
            }
        }
        /// <summary>
        /// Forces the next AccessToken call onto the refresh path while the refresh token itself is
        /// untouched.
        /// </summary>
        public void RemoveAccessTokenFromPlayerPrefs()
        {
            if (CurrentTokenInfo != null)
            {
                CurrentTokenInfo.ExpiresOn = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Clears the stored user id and token; UserPrincipalName and Password in memory are kept.
        /// Going through the setter leaves the last ddNetId key in place.
        /// </summary>
        public void ClearPlayerPrefData()
        {
            PlayerPrefs.DeleteKey(playerPrefsUserId);
            PlayerPrefs.DeleteKey(playerPrefsToken);
            CurrentTokenInfo = null;
            global::_DDNetLibs.Db.Log("Playerprefs cleared");
        }


        [ContextMenu("Clear PlayerPrefs")]
        public void ClearAllPlayerPrefs()
        {
            // Removes every PlayerPrefs key of the app, including the profile name and the last
            // ddNetId.
            PlayerPrefs.DeleteAll();
        }

        #endregion
        #region Json Helpers
        /// <summary>
        /// Loads a stored token as soon as the component is enabled, so ddNetId is available before
        /// RegisterOrLogin runs. Testing mode skips this and starts without a token.
        /// </summary>
        private void OnEnable()
        {
            if (!CreateAlwaysNewUserForTesting)
            {
                if (PlayerPrefs.HasKey(playerPrefsToken))
                {
                    string j = PlayerPrefs.GetString(playerPrefsToken);

                    try
                    {
                        CurrentTokenInfo = JsonConvert.DeserializeObject<ddNet.Logic.Base.Identity.TokenInfo>(j);
                    }
                    catch
                    {
                        ClearPlayerPrefData();
                    }
                }
            }
        }

        private void OnDisable()
        {
        }
        #endregion

        #region TokenRequests
        /// <summary>
        /// Reads CurrentTokenInfo.RefreshToken, so it needs a held token; AccessToken only calls it
        /// in that case.
        /// </summary>
        private Promise<string> AcquireAccessTokenByRefreshToken()
        {
            Deferred<string> refreshTokenPromise = new Deferred<string>();

            tokenClient
                .RequestRefreshTokenAsync(CurrentTokenInfo.RefreshToken)
                .Done(response =>
                {
                    CurrentTokenInfo = response.AccessToken;
                    SaveAccessTokenToPlayerPrefs();
                    refreshTokenPromise.Resolve(CurrentTokenInfo.AccessToken);
                })
                .Fail(response => refreshTokenPromise.Reject(response.ErrorDescription));

            return refreshTokenPromise;
        }

        #endregion

        private void SaveLatestddNetUserInfoToDisk()
        {
            // Guid.Empty is never written, so the last real id survives logout and a cleared
            // token.
            if ((CurrentTokenInfo != null) && (CurrentTokenInfo.ddNetId != Guid.Empty))
            {
                PlayerPrefs.SetString(latesddNetUserInfo, CurrentTokenInfo.ddNetId.ToString());
            }
        }

        /// <summary>
        /// Prefers the held token's id; otherwise it falls back to the stored id, and a missing key
        /// yields Guid.Empty from the default string.
        /// </summary>
        public Guid GetLatestddNetUser()
        {
            if ((CurrentTokenInfo != null) && (CurrentTokenInfo.ddNetId != Guid.Empty))
            {
                return CurrentTokenInfo.ddNetId;
            }

            Guid latest = new Guid(PlayerPrefs.GetString(latesddNetUserInfo, Guid.Empty.ToString()));
            return latest;
        }

        /// <summary>
        /// Stops long polling first, then clears the in-memory and stored credentials and resets
        /// the account id.
        /// </summary>
        public void Logout()
        {
            zfMonoBehaviourSingleton<LPManager>.Instance.Logout();
            CurrentTokenInfo = null;
            UserPrincipalName = null;
            Password = null;
            ClearPlayerPrefData();
            zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id = Guid.Empty;
            // The held online games are this account's; the next account loads its own. The one on screen is left as any game is,
            // its last moves reading it behind the loading fade.
            if (GameHolder.Instance.GetCurrentGameData() != null && !GameHolder.Instance.GetCurrentGameData().IsLocal)
                MainGameScreenManager.Instance.ToMainMenuClicked();
            // ToList copies the keys first, because removing entries from the dictionary while
            // enumerating it would throw. Local games and the current game are kept.
            foreach (var id in GameHolder.Instance.Games.Where(g => !g.Value.IsLocal && g.Key != GameHolder.Instance.CurrentGameGuid).Select(g => g.Key).ToList())
                GameHolder.Instance.Games.Remove(id);
            // So are the running games on screen, their badge and the achievements; the next account's are loaded when asked for.
            IXSOnlinePlayManager.Instance.SetOpenOnlineGames(0);
            // The transition back to the menu plays only when the running-games container is
            // visible.
            if (IXSOnlinePlayManager.Instance.RunningGamesContainer.gameObject.activeInHierarchy)
                zfTransitionQueueManager.Instance.Play("RunningToMenu");
            zfMonoBehaviourSingleton<AchievementsManager>.Instance.Logout();
            zfMonoBehaviourSingleton<SRManager>._.Logout();
        }

        #region Debug
        [ContextMenu("SavePlayerPrefs")]
        public void SavePlayerPrefs()
        {
            SaveAccessTokenToPlayerPrefs();
        }

        [ContextMenu("MakeAccessTokenExpired")]
        public void MakeAccessTokenExpired()
        {
            // Reads the stored token rather than the in-memory one and needs a token to be stored;
            // the setter and save put the changed copy in both places.
            string key = PlayerPrefs.GetString(playerPrefsToken);
            ddNet.Logic.Base.Identity.TokenInfo val = JsonConvert.DeserializeObject<ddNet.Logic.Base.Identity.TokenInfo>(key);
            val.ExpiresOn = DateTime.MinValue;
            CurrentTokenInfo = val;
            SaveAccessTokenToPlayerPrefs();
        }
        [ContextMenu("MakeRefreshTokenExpired")]
        public void MakeRefreshTokenExpired()
        {
            string key = PlayerPrefs.GetString(playerPrefsToken);
            ddNet.Logic.Base.Identity.TokenInfo val = JsonConvert.DeserializeObject<ddNet.Logic.Base.Identity.TokenInfo>(key);
            val.RefreshTokenExpiresOn = DateTime.MinValue;
            CurrentTokenInfo = val;
            SaveAccessTokenToPlayerPrefs();
        }

        [ContextMenu("MakeAccessTokenInvalid")]
        public void MakeAccessTokenInvalid()
        {
            string key = PlayerPrefs.GetString(playerPrefsToken);
            ddNet.Logic.Base.Identity.TokenInfo val = JsonConvert.DeserializeObject<ddNet.Logic.Base.Identity.TokenInfo>(key);
            // The expiry is untouched, so AccessToken still hands this value out and the server
            // must reject it.
            val.AccessToken = "tada";
            CurrentTokenInfo = val;
            SaveAccessTokenToPlayerPrefs();
        }
        [ContextMenu("MakeRefreshTokenInvalid")]
        public void MakeRefreshTokenInvalid()
        {
            string key = PlayerPrefs.GetString(playerPrefsToken);
            ddNet.Logic.Base.Identity.TokenInfo val = JsonConvert.DeserializeObject<ddNet.Logic.Base.Identity.TokenInfo>(key);
            // A random refresh token, so the next refresh request is sent but cannot succeed.
            val.RefreshToken = Guid.NewGuid().ToString("n");
            CurrentTokenInfo = val;
            SaveAccessTokenToPlayerPrefs();
        }
        [ContextMenu("MakeEmailInvalid")]
        public void MakeEmailInvalid()
        {
            // With the user name null, the next credential login shows the login panel.
            UserPrincipalName = null;
        }
        [ContextMenu("MakePWInvalid")]
        public void MakePWInvalid()
        {
            Password = null;
        }
        #endregion
        public void SetDebugId(Guid currentPlayer)
        {
            // Needs a held token. It changes the id in memory only, without the setter, so the
            // last-id key is not updated.
            CurrentTokenInfo.ddNetId = currentPlayer;
        }
        public void SetGamePrefix(string pfx)
        {
            GamePrefix = pfx;
            // Also forwards the prefix to the version command when one exists.
            if (verscommand != null)
                verscommand.GameUID = pfx;
        }
    }
}
