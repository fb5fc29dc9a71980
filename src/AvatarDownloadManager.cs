/*
 * Queues users for avatar download, driven by SocialSystemManager updates. StandInQueue lazily
 * creates the singleton and registers it for updates; Update starts or polls the first two queued
 * users by avatar state and unregisters itself when the queue empties.
 */
using System.Collections.Generic;

class AvatarDownloadManager : SocialSystemComponent
{
    // Maximum amount of downloads that can happen simulantues.
    private const int MAX_SIMULTANEUS_DOWNLOADS = 2;
    
    private static AvatarDownloadManager instance;
    
    private List<FBUserBasic> users = new List<FBUserBasic>();
    
    public static void StandInQueue(FBUserBasic requestor)
    {
        if (!SocialSystemManager.IsRegistered(Get()))
        {
            SocialSystemManager.AddToUpdateList(Get());
        }
        Get().users.Add(requestor);
    }
    
    private static AvatarDownloadManager Get()
    {
        if (instance == null)
        {
            instance = new AvatarDownloadManager();
        }
        return instance;
    }
    
    public override void Update()
    {
        if (users.Count > 0)
        {
            for (int i=0;i<MAX_SIMULTANEUS_DOWNLOADS && i< users.Count;i++)
            {
                FBUserBasic user = users[i];
                switch (user.currentAvatarState)
                {
                    case FBUserBasic.AvatarState.eRequested: user.StartDownload();break;
                    case FBUserBasic.AvatarState.eDownloading: user.Update();break;
                    // Other states are dropped and i steps back so the next entry, now at this
                    // index, is serviced in the same pass: with [ready A, requested B, requested
                    // C], A leaves and B and C both start.
                    default:users.Remove(user); i--;break;
                }
            }
        }
        else
        {
            SocialSystemManager.RemoveFromUpdateList(this);
        }
    }
    
    public static void Remove(FBUserBasic user)
    {
        if (instance != null && instance.users.Contains(user))
        {
            instance.users.Remove(user);
        }
    }
}
