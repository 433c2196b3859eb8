/*
 * These tests cover the token helpers. CreateJWT makes access and refresh tokens,
 * AuthenticationModule validates them, and JWTAuthenticationFilter guards Web API actions. The
 * tests expect validation to return a parsed token for a good input and null for a rejected one.
 * The static Jwt helper reads both secrets from app settings and can sign an access-shaped token
 * with any key and lifetime, which lets the rejection tests build foreign-key and expired tokens.
 * Filter tests build an HttpActionContext in memory, call OnAuthorization directly, and read back
 * whether a Response was set, so no server runs.
 */
using System;
using System.Configuration;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Hosting;
using fentera.JWT;
using Microsoft.IdentityModel.Tokens;
using Xunit;

namespace fentera.tests
{
    static class Jwt
    {
        /// <summary>
        /// Each read goes back to AppSettings, and the result is null when the key is absent from
        /// the test configuration.
        /// </summary>
        public static string SecretAccess => ConfigurationManager.AppSettings["secretAccess"];
        public static string SecretRefresh => ConfigurationManager.AppSettings["secretRefresh"];

        /// <summary>
        /// Single throws when the claim type is missing or repeated, so a token with a wrong claim
        /// set fails the test with an exception.
        /// </summary>
        public static string Claim(JwtSecurityToken token, string type) =>
            token.Claims.Single(c => c.Type == type).Value;

        // A token signed like CreateAccessToken but with the given key and lifetime.
        public static string Sign(string secret, DateTime notBefore, DateTime expires)
        {
            // The key bytes come straight from the secret string and sign with HMAC-SHA256, so the
            // same string later validates the signature.
            var credentials = new SigningCredentials(
                new SymmetricSecurityKey(Encoding.Default.GetBytes(secret)), SecurityAlgorithms.HmacSha256);
            var handler = new JwtSecurityTokenHandler();
            // The notBefore and expires arguments become the token's lifetime window, and a null
            // issuedAt leaves the issued-at claim out.
            var token = handler.CreateJwtSecurityToken(
                issuer: "FenteRa", audience: "FenteRa",
                subject: new ClaimsIdentity(new[] { new Claim("userId", "u1"), new Claim("userType", "student") }),
                notBefore: notBefore, expires: expires, issuedAt: null,
                signingCredentials: credentials);
            return handler.WriteToken(token);
        }
    }

    public class TokenRoundTripTests
    {
        [Fact]
        public void AccessTokenValidatesAndCarriesClaims()
        {
            // This is a full round trip: the token string from CreateAccessToken goes straight
            // into validation, and the claims are read from the parsed result.
            var token = new AuthenticationModule().ValidateAccessToken(CreateJWT.CreateAccessToken("42", "teacher"));

            Assert.NotNull(token);
            Assert.Equal("42", Jwt.Claim(token, "userId"));
            Assert.Equal("teacher", Jwt.Claim(token, "userType"));
        }

        [Fact]
        public void RefreshTokenValidatesAndCarriesUserId()
        {
            // CreateRefreshToken takes its secret as an argument, and the test passes the
            // configured refresh secret so that ValidateRefreshToken can accept the token.
            var token = new AuthenticationModule().ValidateRefreshToken(CreateJWT.CreateRefreshToken("42", Jwt.SecretRefresh));

            Assert.NotNull(token);
            Assert.Equal("42", Jwt.Claim(token, "userId"));
        }
    }

    public class TokenRejectionTests
    {
        [Fact]
        public void TokenSignedWithAnotherKeyGivesNull()
        {
            var now = DateTime.UtcNow;
            // Only the key differs from a good token and the lifetime is current, so a null result
            // can come only from the signature check.
            var token = Jwt.Sign("another-key-that-is-long-enough-0123456789", now, now.AddHours(1));

            Assert.Null(new AuthenticationModule().ValidateAccessToken(token));
        }

        [Fact]
        public void MalformedTokenGivesNull()
        {
            Assert.Null(new AuthenticationModule().ValidateAccessToken("not.a.jwt"));
        }

        [Fact]
        public void ExpiredTokenGivesNull()
        {
            var now = DateTime.UtcNow;
            // The secret is the configured one and the window ended an hour ago, so only the
            // lifetime check can reject this token.
            var token = Jwt.Sign(Jwt.SecretAccess, now.AddHours(-2), now.AddHours(-1));

            Assert.Null(new AuthenticationModule().ValidateAccessToken(token));
        }
    }

    public class FilterTests
    {
        /// <summary>
        /// Each argument becomes one Authorization header value. With no arguments the header is
        /// absent, and with two the request carries it twice.
        /// </summary>
        static HttpActionContext Authorize(params string[] authorization)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost/api/test");
            // Web API's request.CreateResponse helpers look up a configuration stored in the
            // request properties, so the bare request gets one.
            request.Properties[HttpPropertyKeys.HttpConfigurationKey] = new HttpConfiguration();
            // TryAddWithoutValidation accepts values with or without a scheme and appends repeated
            // values instead of rejecting them.
            foreach (var value in authorization)
                request.Headers.TryAddWithoutValidation("Authorization", value);

            var context = new HttpActionContext { ControllerContext = new HttpControllerContext { Request = request } };
            // The filter signals rejection by setting context.Response, so a Response that stays
            // null means the request passed.
            new JWTAuthenticationFilter().OnAuthorization(context);
            return context;
        }

        [Theory]
        [InlineData("Bearer ")]
        [InlineData("")]
        public void GoodTokenPassesThrough(string prefix)
        {
            // With and without the "Bearer " prefix, the bare token is accepted alike.
            Assert.Null(Authorize(prefix + CreateJWT.CreateAccessToken("42", "teacher")).Response);
        }

        [Fact]
        public void MissingHeaderIsRejected()
        {
            // A missing header is answered with 417 Expectation Failed. The null-conditional turns
            // "no response" into a failed assertion instead of an exception.
            Assert.Equal(HttpStatusCode.ExpectationFailed, Authorize().Response?.StatusCode);
        }

        [Fact]
        public void TwoAuthorizationValuesAreRejected()
        {
            var good = CreateJWT.CreateAccessToken("42", "teacher");

            // Two copies of a valid token are still rejected, so the filter needs exactly one
            // header value.
            Assert.Equal(HttpStatusCode.ExpectationFailed, Authorize("Bearer " + good, "Bearer " + good).Response?.StatusCode);
        }

        [Fact]
        public void BadTokenIsRejected()
        {
            Assert.Equal(HttpStatusCode.ExpectationFailed, Authorize("Bearer not.a.jwt").Response?.StatusCode);
        }
    }
}
