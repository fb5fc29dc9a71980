using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base user. Every instance with a non-empty ID is registered in allUsers under that ID.
/// </summary>
public class User {
    public delegate void UserListChanged();
    /// <summary>
    /// Event to notify anyone interested in anything users: called when list changes.
    /// </summary>
    public static UserListChanged UserListChangedEvent = null;
    public string name = string.Empty;
    protected bool isDefaultPicture = false;
    public enum Genders
    {
        Unknown = 0,
        Male = 1,
        Female = 2,
        Max = 3
    }
    public Genders gender = Genders.Unknown;
    private string id = string.Empty;
	public bool valid = true;
	
	// If the user has challenged this user (DChallenge), he or she no longer shows up in search results.
	// This is persisted throughout app sessions to keep abuse down. 
	private bool hasChallengedBefore = false;
    
    public static User dummyUser = null;
    private static TDBitmap dummyBitmap = null;
    
    public static Dictionary<string, User> allUsers = new Dictionary<string, User>();
    
    public virtual bool IsDefaultPicture()
    {
        return isDefaultPicture;
    }
    
    /// <summary>
    /// Used for platform specific features... On some platforms certain devices might be capable. Override this to use that information
    /// </summary>
    /// <returns><c>true</c>, if capable device was had, <c>false</c> otherwise.</returns>
    public virtual bool HasCapableDevice()
    {
        return true;
    }

    /// <summary>
    /// Gets the main user.
    /// </summary>
    /// <value>The main user.</value>
    public static User MainUser { get { 
            if (FBUser.MainUser != null) {
                return FBUser.MainUser; 
            }
            return dummyUser;
        } 
    }
	
     [ FriendlyName( "hasChallengedBefore", "Whether this user has been challenged before." ) ]
    public bool HasChallengedBefore() {
        return hasChallengedBefore;
    }
    
    // Persists that this user has been challenged, so it isn't shown again.
    [ FriendlyName( "SetHasChallengedBefore", "Sets a player pref setting that indicates we have challenged the user before." ) ]
    public void SetHasChallengedBefore() {
        // Only writes the pref under "CB_" + id, for example "CB_Dummy". The cached flag is
        // refreshed the next time ID is set.
        TDPlayerPrefs.SetInt("CB_" + id, 1);
    }

    public static void Init() {
        if (dummyUser == null) {
            dummyUser = new User();
            dummyUser.name = "Santa";
            dummyUser.ID = "Dummy";
            // The dummy's avatar occupies a cell in the shared atlases like any other user.
            dummyBitmap = AvatarAtlasManager.AddTexture(Resources.Load("facebookgeneric") as Texture2D);
        }
    }
    
    /// <summary>
    /// Sends the user list changed event.
    /// </summary>
    public static void SendUserListChangedEvent() 
    {
        if (UserListChangedEvent != null) {
            UserListChangedEvent();
        }
    }

    /// <summary>
    /// Gets or sets the user's ID.
    /// </summary>
    /// <value>The ID.</value>
    public string ID 
    {
        get {
            return id;
        }
        
        // UpdateID runs before id changes, so subclasses still see the old value through ID.
        set {
            // subclasses may want to know when ID changes
            this.UpdateID(value);
            
            // section is NECESSARY BUG FIX.
            if (id != null && id.Length > 0 && allUsers.ContainsKey(id) && allUsers[id] == this) {
                // The old key is dropped first, if this user holds it, so that a renamed user
                // leaves no stale entry.
                allUsers.Remove(id);
            }
            
            id = value;
            if (id != null && id.Length > 0) {
                // On a duplicate key the new id is kept, but it is not registered and the
                // challenged flag is not loaded.
                if (allUsers.ContainsKey(id)) {
                    Debug.LogError("GC trying to add user to allUsers with same key '" + id + "'");
                    return;
                }
                allUsers.Add(id, this);           
                // Any non-zero pref value counts as challenged.
                this.hasChallengedBefore = (TDPlayerPrefs.GetInt("CB_" + id, 0) == 0 ? false : true);
            }
        }
    }
	
	// Is this actually _me_?
	public bool IsMainUser() {
		// Reference comparison against the Facebook main user and the dummy user.
		return (this == DFaceBook.mainUser) || (this == User.dummyUser);
	}
    
    /// <summary>
    /// Gets the users's picture.
    /// </summary>
    public virtual TDBitmap GetPicture() {
        return dummyBitmap;
    }
    
    /// <summary>
    /// Gets the username limited to a number of characters + '...'.
    /// </summary>
    /// <returns>The username limited.</returns>
    /// <param name="charLimit">Maximum number of characters.</param>
    public string GetUsernameLimited(int charLimit)
    {
        // With a limit of 3 or less there is no room for "...", so the name is cut hard. name must
        // then be at least charLimit long or Substring throws.
        if (charLimit<=3)
        {
            return name.Substring(0,charLimit);
        }
        if (name.Length<=charLimit)
        {
            return name;
        }
        // For example, "Alexander" with a limit of 6 gives "Ale...".
        string limited = name.Substring(0,charLimit-3)+"...";
        return limited;
    }
    
    public virtual void Remove() {
        // Marks the instance invalid even when it was never registered.
        valid = false;
        if (allUsers.ContainsKey(id) && allUsers[id] == this)
        {
            allUsers.Remove(id);
        }
    }
    
    /// <summary>
    /// Subclasses should hook onto this to do something when their ID gets changed.
    /// </summary>
    /// <param name="id">Id.</param>
    protected virtual void UpdateID(string id) {
    }
}
