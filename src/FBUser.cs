/*
 * Builds a user from a dictionary keyed by Graph field names, copying each present string field
 * over its empty default after the base constructor has run, and submits a score through a
 * Facebook post. Score submission is skipped unless the Facebook login is active and posting is
 * allowed; the callback only logs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// Experimental class to create users now. Will get replaced by something more generic: Friendslist etc..
public class FBUser : FBUserBasic
{
    public enum Gender
    {
        male,
        female,
        unknown
    };
    
    public bool verified = false;
    public string first_name = string.Empty;
    public string middle_name = string.Empty;
    public string last_name = string.Empty;
    public string link = string.Empty;
    public string userIDname = string.Empty;
    public string timezone = string.Empty;
    public string locale = string.Empty;
    public string updated_time = string.Empty;
    public string type = string.Empty;
    /// <summary>
    /// This hides the inherited gender field of type Genders; FBUserBasic's avatar selection reads
    /// the inherited one, and this constructor sets neither.
    /// </summary>
    public Gender gender = Gender.unknown;
    
    public static FBUser MainUser { get { return DFaceBook.mainUser; } }
    
    private FBUser() : base(null, string.Empty)
    {
    }
    
    public FBUser(Dictionary<string, System.Object> source, string idPrefix) : base(source, idPrefix)
    {
        if (source.ContainsKey("id"))
        {
            // The base constructor already assigned the same prefixed ID; assigning it again drops
            // and re-adds this user under that key in allUsers and allFBUsers.
            ID = idPrefix + source["id"].ToString();
        }
        if (source.ContainsKey("name"))
        {
            name = (string)source["name"];
        }
        if (source.ContainsKey("first_name"))
        {
            first_name = (string)source["first_name"];
        }
        if (source.ContainsKey("middle_name"))
        {
            middle_name = (string)source["middle_name"];
        }
        if (source.ContainsKey("last_name"))
        {
            last_name = (string)source["last_name"];
        }
        if (source.ContainsKey("link"))
        {
            link = (string)source["link"];
        }
        if (source.ContainsKey("username"))
        {
            userIDname = (string)source["username"];
        }
        if (source.ContainsKey("locale"))
        {
            locale = (string)source["locale"];
        }
        if (source.ContainsKey("updated_time"))
        {
            updated_time = (string)source["updated_time"];
        }
        if (source.ContainsKey("type"))
        {
            type = (string)source["type"];
        }

    }

    // Novelty Score Submit
    public void UpdateScore(int score)
    {
        // Currently we only submit scores for facebook protocol, this might change in the future.
        if (!UtilsMonoSingleton<SocialSystemManager>.Instance.IsFBLoggedIn())
        {
            return;
        }
        
        if (!UFacebook.CanPost())
        {
            return;
        }
        
        // The score goes in the query string, e.g. 1200 posts to me/scores?score=1200.
        Facebook.instance.post("me/scores?score=" + score.ToString(), CompletedScore);
    }
    
    /// <summary>
    /// Matches the (string, object) callback signature the post call takes; the result arguments
    /// are not examined.
    /// </summary>
    private void CompletedScore(string s, object o)
    {
        Debug.Log("Submit Score complete");
    }
}
