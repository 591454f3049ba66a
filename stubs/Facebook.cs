// Stand-in for the Facebook SDK login (namespace Facebook.Unity): answers at once with the account named by the
// environment variables FB_USER_ID and FB_USER_NAME; without them the login is cancelled and nobody is logged in.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);
    public enum HttpMethod { GET }

    public class AccessToken
    {
        public string UserId { get; internal set; }
    }

    public interface IResult
    {
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult { }

    public static class FB
    {
        class Result : ILoginResult, IGraphResult
        {
            public bool Cancelled { get; set; }
            public IDictionary<string, object> ResultDictionary { get; set; }
            public AccessToken AccessToken { get; set; }
        }

        static string UserId => Environment.GetEnvironmentVariable("FB_USER_ID");

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            callback(new Result { Cancelled = string.IsNullOrEmpty(UserId), AccessToken = new AccessToken { UserId = UserId } });
        }

        /// <summary>Answers the graph query "/me" with the account's id and name.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            callback(new Result { ResultDictionary = new Dictionary<string, object> { { "id", UserId }, { "name", Environment.GetEnvironmentVariable("FB_USER_NAME") ?? "" } } });
        }
    }
}
