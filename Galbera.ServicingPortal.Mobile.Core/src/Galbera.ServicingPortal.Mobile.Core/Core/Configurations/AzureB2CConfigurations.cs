/*
 * Turns the B2C section of the app settings into the values an Azure AD B2C sign-in needs. The
 * constructor parses the JSON string once and caches the tenant name and client id. TenantId,
 * HostName and AuthorityBase are all built from the tenant name. Scopes and GetADB2CClientUrl read
 * their keys from the parsed JSON on each call, and GetADB2CClientUrl appends the policy name for
 * the chosen flow to AuthorityBase.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Galbera.ServicingPortal.Mobile.Core.Helpers.Extensions;

namespace Galbera.ServicingPortal.Mobile.Core.Core.Configurations
{
    public class AzureB2CConfigurations
    {
        public enum Flow
        {
            SignIn,
            SignUp,
            ForgotPassword,
            ForgotUserName,
            ChangeUserName,
            ChangePassword,
            Social_FB,
            Social_Google,
            Social_Apple
        }

        readonly JObject _azureB2CConfig;

        string _tenantName;
        string _clientId;
        string[] _scopes;

        public AzureB2CConfigurations(string azureB2CConfig)
        {
            // The argument is itself a JSON string held in the outer settings, so it is
            // deserialized separately from the main settings object.
            var configObj = JsonConvert.DeserializeObject<JObject>(azureB2CConfig);
            _azureB2CConfig = configObj;
            _tenantName = _azureB2CConfig.GetString("tenantName");
            _clientId = _azureB2CConfig.GetString("clientId");
        }

        public string TenantName
        {
            get { return _tenantName; }
            private set
            {
                if (value != _tenantName)
                {
                    _tenantName = value;
                }
            }
        }
        public string ClientId
        {
            get { return _clientId; }
            private set
            {
                if (value != _clientId)
                {
                    _clientId = value;
                }
            }
        }

        //Tenant id 
        public string TenantId
        {
            get { return $"{_tenantName}.onmicrosoft.com"; }
        }


        // Url for b2c
        public string HostName
        {
            get { return $"{_tenantName}.b2clogin.com"; }
        }

        // Base authority for b2c
        public string AuthorityBase
        {
            get { return $"https://{HostName}/tfp/{TenantId}"; }
        }

        public string[] Scopes
        {
            get
            {
                var adal_scopes = _azureB2CConfig.GetString("scopes").Split('|');
                if (adal_scopes.Length > 0)
                {
                    _scopes = new string[adal_scopes.Length];
                    int i = 0;
                    foreach (var s in adal_scopes)
                    {
                        var scope = $"https://{TenantId}/{_clientId}/{s}";
                        _scopes[i] = scope;
                        ++i;
                    }
                    return _scopes;
                }

                return _scopes;
            }
        }

        public string IOSKeychainSecurityGroup
        {
            get
            {
                return _azureB2CConfig.GetString("iOSKeychainSecurityGroup");
            }
        }

        public string GetADB2CClientUrl(Flow flow)
        {
            var policy = string.Empty;
            // Each flow maps to a "userFlow.<name>" key. A value outside the enum leaves policy
            // empty, so the result is AuthorityBase followed by a trailing slash.
            switch (flow)
            {
                case Flow.SignIn:
                    policy = _azureB2CConfig.GetString($"userFlow.sign_in");
                    break;
                case Flow.SignUp:
                    policy = _azureB2CConfig.GetString($"userFlow.sign_up");
                    break;
                case Flow.ForgotPassword:
                    policy = _azureB2CConfig.GetString($"userFlow.forgot_password");
                    break;
                case Flow.ForgotUserName:
                    policy = _azureB2CConfig.GetString($"userFlow.forgot_username");
                    break;
                case Flow.ChangeUserName:
                    policy = _azureB2CConfig.GetString($"userFlow.change_username");
                    break;
                case Flow.ChangePassword:
                    policy = _azureB2CConfig.GetString($"userFlow.change_password");
                    break;
                case Flow.Social_FB:
                    policy = _azureB2CConfig.GetString($"userFlow.social_fb");
                    break;
                case Flow.Social_Apple:
                    policy = _azureB2CConfig.GetString($"userFlow.social_apple");
                    break;
                case Flow.Social_Google:
                    policy = _azureB2CConfig.GetString($"userFlow.social_google");
                    break;
            }


            return $"{AuthorityBase}/{policy}";
        }
    }


}
