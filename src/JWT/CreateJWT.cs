/*
 * Mints the two HMAC-SHA256 JWTs the app hands out. The access token carries the user id and user
 * type and is signed with the "secretAccess" app setting; the refresh token carries only the user
 * id and is signed with a key the caller supplies. Both methods build the claims, wrap the secret
 * as a symmetric key, create the token with a one-month validity window and serialize it, and
 * neither keeps state between calls.
 */
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;

namespace fentera.JWT
{
    /// <summary>
    /// Builds signed JWTs for the app. Both tokens use issuer and audience "FenteRa", so a
    /// validator checking one pair accepts either kind of token.
    /// </summary>
    public class CreateJWT
    {

        /// <summary>
        /// Claim rejects a null value with ArgumentNullException, so a null userId or userType
        /// fails before any signing happens.
        /// </summary>
        public static string CreateAccessToken(string userId, string userType)
        {
            var notBefore = DateTime.UtcNow;
            // AddMonths clamps the day, so a token created on the 31st of a month that is followed
            // by a 30-day month expires on the 30th.
            var expires = DateTime.UtcNow.AddMonths(1);


            var tokenHandler = new JwtSecurityTokenHandler();

            // Create JWToken
            var claimsIdentity = new ClaimsIdentity(new List<Claim>
            {
                new Claim("userType", userType),
                new Claim("userId", userId)
            });


            // If the setting is missing this is null, and GetBytes then throws
            // ArgumentNullException, so no token is produced.
            string secretKey = ConfigurationManager.AppSettings["secretAccess"];

            // Encoding.Default turns the secret into key bytes, so any validator must derive the
            // same bytes from the same string or the signatures will not match.
            var signingCredentials = new SigningCredentials(new SymmetricSecurityKey(Encoding.Default.GetBytes(secretKey)), SecurityAlgorithms.HmacSha256Signature);
            var token = tokenHandler.CreateJwtSecurityToken(
                issuer: "FenteRa",
                audience: "FenteRa",
                subject: claimsIdentity,
                notBefore: notBefore,
                expires: expires,
                signingCredentials: signingCredentials,
                issuedAt: null
                );

            // Yields the compact header.payload.signature string.
            return tokenHandler.WriteToken(token);

        }


        public static string CreateRefreshToken(string userId, string secretKey)
        {

            var notBefore = DateTime.UtcNow;
            var expires = DateTime.UtcNow.AddMonths(1);


            var tokenHandler = new JwtSecurityTokenHandler();

            // Create JWToken
            var claimsIdentity = new ClaimsIdentity(new List<Claim>
            {
                new Claim("userId", userId)
            });


            var signingCredentials = new SigningCredentials(new SymmetricSecurityKey(Encoding.Default.GetBytes(secretKey)), SecurityAlgorithms.HmacSha256Signature);
            var token = tokenHandler.CreateJwtSecurityToken(
                issuer: "FenteRa",
                audience: "FenteRa",
                subject: claimsIdentity,
                notBefore: notBefore,
                expires: expires,
                signingCredentials: signingCredentials,
                issuedAt: null
                );

            return tokenHandler.WriteToken(token);
        }
    }
}
