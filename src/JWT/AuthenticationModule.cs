/*
 * Validates signed JWT strings in two flavours, access and refresh. Each flavour is checked
 * against its own symmetric key, built from an app setting, with the same fixed issuer and
 * audience and a custom lifetime rule. Any failed check returns null instead of throwing, so
 * callers must test the result for null.
 */
using System;
using System.Configuration;
using System.IdentityModel.Tokens.Jwt;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using Swashbuckle.Swagger;

namespace fentera.JWT
{
    public class AuthenticationModule
    {
        /// <summary>
        /// These are read once from the config file. Static fields are set before the instance key
        /// initializers below run, which is why those initializers can use them.
        /// </summary>
        private static string secAccess = ConfigurationManager.AppSettings["secretAccess"];
        private static string secRefresh = ConfigurationManager.AppSettings["secretRefresh"];
        private SymmetricSecurityKey signingKeyAccess = new SymmetricSecurityKey(Encoding.Default.GetBytes(secAccess));
        private SymmetricSecurityKey signingKeyRefresh = new SymmetricSecurityKey(Encoding.Default.GetBytes(secRefresh));

        public JwtSecurityToken ValidateAccessToken(string authToken)
        {
            var validationParameters = new TokenValidationParameters
            {
                ValidAudience = "FenteRa",
                ValidIssuer = "FenteRa",
                ValidateLifetime = true,
                ValidateIssuerSigningKey = true,
                LifetimeValidator = LifetimeValidator,
                IssuerSigningKey = signingKeyAccess,
            };

            var tokenHandler = new JwtSecurityTokenHandler();
            SecurityToken securityToken;
            try
            {
                // ValidateToken throws if the signature, issuer, audience or lifetime fails.
                // securityToken is only meaningful when the call returns normally.
                tokenHandler.ValidateToken(authToken, validationParameters, out securityToken);
                
            }
            catch (Exception)
            {
                return null;
            }

            return securityToken as JwtSecurityToken;
        }

        /// <summary>
        /// This is the same check as ValidateAccessToken but uses the refresh key. The two token
        /// kinds are kept apart only as far as the two secrets differ.
        /// </summary>
        public JwtSecurityToken ValidateRefreshToken(string authToken)
        {
            var validationParameters = new TokenValidationParameters
            {
                ValidAudience = "FenteRa",
                ValidIssuer = "FenteRa",
                ValidateLifetime = true,
                ValidateIssuerSigningKey = true,
                LifetimeValidator = LifetimeValidator,
                IssuerSigningKey = signingKeyRefresh,
            };

            var tokenHandler = new JwtSecurityTokenHandler();
            SecurityToken securityToken;
            try
            {
                tokenHandler.ValidateToken(authToken, validationParameters, out securityToken);

            }
            catch (Exception)
            {
                return null;
            }

            return securityToken as JwtSecurityToken;
        }

        /// <summary>
        /// Replaces the default lifetime check. A token passes only if it has an expiry later than
        /// the current UTC time. notBefore is ignored and no clock skew is allowed. For example,
        /// expiry 12:00 UTC with now at 11:59 gives true, and a token with no exp claim gives
        /// false.
        /// </summary>
        public bool LifetimeValidator(DateTime? notBefore, DateTime? expires, SecurityToken securityToken, TokenValidationParameters validationParameters)
        {
            if (expires != null)
            {
                if (DateTime.UtcNow < expires) return true;
            }
            return false;
        }
    }
}
