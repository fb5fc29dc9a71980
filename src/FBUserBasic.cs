using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A Facebook user whose avatar lives in a shared atlas cell. The cell shows a default picture
/// until a download replaces it.
/// </summary>
public class FBUserBasic : User
{
    public enum AvatarState
    {
        eNotRequested,
        eRequested,
        eDownloading,
        eReady,
        eMax
    }
    
    // Size of the fb avatar: change this for another size
    public const int AVATAR_WIDTH_SIZE = 50;
    public const int AVATAR_HEIGHT_SIZE = 50;
    
    /// <summary>
    /// The picture URL.
    /// </summary>
	public string pictureURL = string.Empty;
    
    /// <summary>
    /// Flag to determine whether or not this user has a device we actively support.
    /// </summary>
    private bool ownSupportedDevcies = false;
    /// <summary>
    /// Matched with string.Contains, so any OS name that is a substring of this list counts as
    /// supported.
    /// </summary>
    public static string SupportedDevices = "iOS,Android";
    
    /// <summary>
    /// Mesh in a dynamically generated texture atlas.
    /// </summary>
    private TDBitmap bitmap = null;
    private WWW wwwRequest = null;
    
    /// <summary>
    /// Whether picture is silhouette. If there is no picture because of a privacy setting, facebook will
    /// always show a silhouette.
    /// </summary>
    private bool isSilhouette = false;
    
    public AvatarState currentAvatarState = AvatarState.eNotRequested;
    
    private static bool initialized = false;
    private static Texture2D facebookMale;
    private static Texture2D facebookFemale;
    private static Texture2D facebookGeneric;
    
    private FBUserBasic() {}
    
    ///<summary>
    /// Standard constructor.
    ///</summary>
    ///<param name="source">The source dictionary for this class.</param>
    ///<param name="idPrefix">Any prefix to the ID.</param>
    public FBUserBasic(Dictionary<string, System.Object> source, string idPrefix)
    {
        // The "id" key is required; a missing key throws KeyNotFoundException.
        string fbid = source["id"].ToString();
        ID = idPrefix + fbid;
        
        if (source.ContainsKey("name"))
        {
            name = (string)source["name"];
        }
        
        // See if we are on a device we support, not just a device that can support FB stuff.
		ownSupportedDevcies = false;
		if (source.ContainsKey("devices"))
		{
			List<object> devicesRow = source["devices"] as List<object>;
			
			// Each device with an "os" entry overwrites the flag, so only the last such device
			// decides.
			foreach(object deviceRow in devicesRow)
			{
				Dictionary<string,object> devicesData = deviceRow as Dictionary<string,object>;
				if (devicesData.ContainsKey("os"))
				{
					string osName = devicesData["os"].ToString();
					ownSupportedDevcies = SupportedDevices.Contains(osName);
				}
			}
		}
		
        // Picture URL may be null on a logged out user.
        bool isSilhouette = false;
        pictureURL = string.Empty;

        if (source.ContainsKey("picture"))
        {
            Dictionary<string, object> pictureRow = source["picture"] as Dictionary<string, object>;
            if (pictureRow != null)
            {
                if (pictureRow.ContainsKey("data"))
                {
                    Dictionary<string, object> dataRow = pictureRow["data"] as Dictionary<string, object>;
                    if (dataRow != null)
                    {
                        if (dataRow.ContainsKey("is_silhouette"))
                        {
                            // Compared as text, so only the exact string "true" marks a
                            // silhouette.
                            if(dataRow["is_silhouette"].ToString()=="true")
                            {
                                isSilhouette = true;
                            }
                        }
                        if (!isSilhouette)
                        {
	                        if (dataRow.ContainsKey("url"))
	                        {
	                            pictureURL = (string)dataRow["url"];
	                        }
                        }
                    }
                }
            }
        }
        // Without a URL in the data, the picture falls back to the Graph picture endpoint built
        // from the unprefixed id.
        if (!isSilhouette)
        {
            if (pictureURL == string.Empty)
            {
                pictureURL = "http://graph.facebook.com/" + fbid + "/picture";
            }
        }

		currentAvatarState = AvatarState.eNotRequested;
        this.isDefaultPicture = true;
		// Only users with a supported device get an atlas cell and a queued download at
		// construction. Others get them on their first GetPicture call.
		if (ownSupportedDevcies)
		{
        	GetPicture();
		}
    }
    
    /// <summary>
    /// Sets up the user registry and loads the default avatar textures.
    /// </summary>
    public static void Initialize()
    {
        if (!initialized) 
        {
            // Must run before any constructor sets an ID, since UpdateID writes into this
            // dictionary.
            allFBUsers = new Dictionary<string, FBUserBasic>();
            facebookGeneric = Resources.Load("facebookgeneric") as Texture2D;
            facebookMale = Resources.Load("facebookmale") as Texture2D;
            facebookFemale = Resources.Load("facebookfemale") as Texture2D;
            initialized = true;
        }
    }
    
    /// <summary>
    /// Returns whether this user owns a supported device.
    /// </summary>
    /// <returns><c>true</c> if this user owns a supported device; otherwise, <c>false</c>.</returns>
    public override bool HasCapableDevice()
    {
        return ownSupportedDevcies;
    }
    
    /// <summary>
    /// Returns a TDBitmap that will draw itself.
    /// </summary>
    /// <returns>The picture.</returns>
    public override TDBitmap GetPicture()
    {
        // The cell is allocated once per user. The default image goes in first so something draws
        // while the download waits.
        if (bitmap==null) 
        {
            switch (this.gender) {
            case Genders.Unknown:bitmap = AvatarAtlasManager.AddTexture(facebookGeneric);break;
            case Genders.Male:bitmap = AvatarAtlasManager.AddTexture(facebookMale);break;
            case Genders.Female:bitmap = AvatarAtlasManager.AddTexture(facebookFemale);break;
            }
            isDefaultPicture = true;
            
            // Queues a download only when there is a URL. Otherwise the state stays not requested
            // and the default stays.
            if(!isSilhouette && !(pictureURL == null ||pictureURL == string.Empty) )
            {
                currentAvatarState = AvatarState.eRequested;
                AvatarDownloadManager.StandInQueue(this);
            }
            else
            {
                currentAvatarState = AvatarState.eNotRequested;
            }
        }
        return bitmap;
    }
    
    /// <summary>
    /// Starts the download of the avatar URL
    /// </summary>
    public void StartDownload()
    {
        // We are still in the update loop of a deleted instance sometimes so check whether or not pictureURL is still valid.
        if (pictureURL != null && pictureURL != string.Empty)
        {
            // Update only runs while in eDownloading, so the request is created together with this
            // state.
            currentAvatarState = AvatarState.eDownloading;
            wwwRequest = new WWW(this.pictureURL);
        }
        else
        {
            currentAvatarState = AvatarState.eNotRequested;
        }
    }
    
    /// <summary>
    /// Hit every update to check if picture has become available.
    /// </summary>
    public void Update()
    {
        // Reached only through the download manager in the eDownloading state, after StartDownload
        // created the request.
        if (this.wwwRequest.isDone)
        {
            PictureReady();
            // eReady makes the download manager drop this user from its queue on its next pass.
            currentAvatarState = AvatarState.eReady;
        }
    }
    
    /// <summary>
    /// Hold on, picture is ready!
    /// </summary>
    private void PictureReady()
    {
        Texture2D tex = new Texture2D(AVATAR_WIDTH_SIZE, AVATAR_HEIGHT_SIZE);
        this.wwwRequest.LoadImageIntoTexture(tex);
        // Anything that does not decode to exactly 50x50 keeps the default picture; images are
        // never rescaled here.
        if (tex.width != AVATAR_WIDTH_SIZE || tex.height != AVATAR_HEIGHT_SIZE)
        {
            CopyDefaultPicture();
            isDefaultPicture = true;
        }
        else
        {
            isDefaultPicture = false;
            
            CopyPicture(tex);
        }
        // The cell holds its own copy, so the downloaded texture is freed.
        UnityEngine.Object.Destroy(tex);
    }
    
    private void CopyPicture(Texture2D texture) 
    {
        AvatarAtlasManager.AvatarAtlas.CopyPicture(texture, bitmap);
    }
    
    private void CopyDefaultPicture() 
    {
        Texture2D tex = facebookGeneric;
        switch (this.gender) {
        case Genders.Unknown:tex = facebookGeneric;break;
        case Genders.Male:tex = facebookMale;break;
        case Genders.Female:tex = facebookFemale;break;
        }
        if (tex)
        {
            CopyPicture(tex);
        }
    }
    
    /// <summary>
    /// Removes the FB user.
    /// </summary>
    public override void Remove()
    {
        // Stops any running request, and resets the state so the download manager drops this user.
        if (this.wwwRequest != null)
        {
            this.wwwRequest.Dispose();
            this.wwwRequest = null;
        }
        this.currentAvatarState = AvatarState.eNotRequested;
        AvatarDownloadManager.Remove(this);
        
        // The atlas cell is freed only while the user is still registered, so a second Remove
        // frees nothing.
        if(allFBUsers.ContainsKey(ID))
        {
            allFBUsers.Remove(ID);
            AvatarAtlasManager.Remove(bitmap);
            this.bitmap = null; 
        }
        
        base.Remove();
    }
    
    protected override void UpdateID(string newID)
    {
        if (ID != null)
        {
            allFBUsers.Remove(ID);
        }
        if (newID != null)
        {
            // Dictionary.Add throws ArgumentException if newID is already registered.
            allFBUsers.Add(newID, this);
        }
    }
    
    /// <summary>
    /// Gets the Facebook ID without its prefix.
    /// </summary>
    /// <value>The Facebook ID.</value>
    public string FaceBookID
    {
        get
        {
            // Drops the first two characters of the ID; for example "xy123" gives "123". An ID
            // shorter than two characters throws.
            return ID.Substring(2);
        }
    }
    
    /// <summary>
    /// Returns null rather than throwing for an unknown key. The key is the prefixed ID.
    /// </summary>
    public static FBUserBasic GetSafeUser(string FBID)
    {
        FBUserBasic result;
        if (allFBUsers.TryGetValue(FBID, out result))
        {
            return result;
        }
        return null;
    }
    
	#region All users ever met

	public static Dictionary<string, FBUserBasic> allFBUsers;

	#endregion
}
