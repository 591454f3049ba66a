using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class CoreUser : MonoBehaviour
{
    public delegate void LoggedHandler();
    public event LoggedHandler onLogged;

    public static CoreUser instance;

    /// <summary>
    /// Null until the player logs in.
    /// </summary>
    public UserInfo user;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Logs in with Facebook, then loads the user's lists from the database and raises onLogged.
    /// </summary>
    public void FacebookLogin()
    {
        FB.LogInWithReadPermissions(new List<string> { "public_profile" }, login =>
        {
            if (login.Cancelled)
            {
                Debug.Log("Facebook login cancelled");
                return;
            }
            string auId = login.AccessToken.UserId;
            FB.API("/me?fields=name", HttpMethod.GET, profile =>
            {
                FirebaseSDK.instance.db.Child("/Users/" + auId).GetValueAsync().ContinueWith(task =>
                {
                    user = new UserInfo(auId, profile.ResultDictionary["name"].ToString(), task.Result);
                    if (onLogged != null)
                        onLogged();
                });
            });
        });
    }
}
