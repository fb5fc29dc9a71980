using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles dynamic generation of texture atlases with 50px images in it.
/// This way we can use a single mesh for porfile pictures as opposed to one per avatar.
/// </summary>
public class AvatarAtlasManager 
{
    /// <summary>
    /// List of all atlases.
    /// </summary>
    private static List<AvatarAtlas> atlases = new List<AvatarAtlas>();
    
    /// <summary>
    /// Adds the picture of a user to the first atlas with space left.
    /// </summary>
    public static TDBitmap AddTexture(Texture2D tex) 
    {
        // Takes the first atlas that still has a free cell, so cells freed in older atlases are
        // reused first. A new atlas is created only when every existing one is full.
        AvatarAtlasManager.AvatarAtlas atlas = null;
        foreach(AvatarAtlasManager.AvatarAtlas a in atlases) 
        {
            if (!a.IsFull())
            {
                atlas = a;
                break;
            }
        }
        if (atlas == null)
        {
            atlas = new AvatarAtlas();
            atlases.Add(atlas);
        }

        // A non-full atlas has at least one empty cell, so Add finds a slot here.
        return atlas.Add(tex);
    }

    /// <summary>
    /// Removes a TDBitmap from the atlas.
    /// </summary>
    public static void Remove(TDBitmap bitmap) {
        // Only the atlas that owns the bitmap's TDAtlas removes it. A null bitmap matches no atlas
        // and is ignored.
        foreach(AvatarAtlasManager.AvatarAtlas a in atlases) {
            if (a.Contains(bitmap))
            {
                a.Remove(bitmap);
                break;
            }
        }
    }

    /// <summary>
    /// 512x512 atlas, containing 50x50 pictures.
    /// </summary>
    public class AvatarAtlas 
    {
        public const int atlasSize = 512;
        public const int avatarSize = 50;
        /// <summary>
        /// Integer division gives 512 / 50 = 10. Each atlas therefore holds a 10 x 10 grid of 100
        /// avatars, and the last 12 texels of each row and column stay unused.
        /// </summary>
        public const int avatarsPerRow = atlasSize / avatarSize;
        
        /// <summary>
        /// Atlas !
        /// </summary>
        private TDAtlas atlas;
        
        /// <summary>
        /// We need to know where we put which bitmap !
        /// </summary>
        private TDBitmap[][] bitmaps;
        private int numBitmaps = 0;

        public AvatarAtlas()
        {
            // array of arrays, initialize!
            this.bitmaps = new TDBitmap[avatarsPerRow][];
            for(int i = 0; i < avatarsPerRow; i++)
                this.bitmaps[i] = new TDBitmap[avatarsPerRow];

            // Create atlas texture.
            this.atlas = ScriptableObject.CreateInstance(typeof(TDAtlas)) as TDAtlas;
            // RGB24 without mipmaps, so the atlas texture has no alpha channel.
            this.atlas.texture = new Texture2D(atlasSize, atlasSize, TextureFormat.RGB24, false);
            
            // Create material using default shader and texture.
            Shader shader = Resources.Load("MTDDefault", typeof(Shader)) as Shader;
            if (shader == null)
                Debug.LogError("Missing MTDDefault");
            this.atlas.material = new Material(shader);
            this.atlas.material.mainTexture = this.atlas.texture;

            this.numBitmaps = 0;
        }
        
        public bool IsFull()
        {
            // Full at 10 * 10 = 100 placed bitmaps.
            return this.numBitmaps == avatarsPerRow*avatarsPerRow;
        }
        
        public bool Contains(TDBitmap bitmap) 
        {
            return bitmap != null && bitmap.Atlas == this.atlas;
        }
        
        /// <summary>
        /// Removes a TDBitmap instance from this atlas.
        /// </summary>
        public void Remove(TDBitmap bitmap) 
        {
            if (bitmap != null && bitmap.Atlas == this.atlas) 
            {
                // bitmap belongs to this atlas. Find it, remove it, clean it.
                for(int i = 0; i < avatarsPerRow; i++)
                {
                    for(int j = 0; j < avatarsPerRow; j++)
                    {
                        if (this.bitmaps[i][j] == bitmap) 
                        {
                            // found it, clean it.
                            CopyPicture(null, bitmap);
                            this.bitmaps[i][j] = null;
                            this.atlas.bitmaps.Remove(bitmap);
                            bitmap.Atlas = null;
                            
                            numBitmaps--;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Adds a picture to this atlas and returns a TDBitmap that will display it.
        /// Can return null if there is no space left.
        /// </summary>
        public TDBitmap Add(Texture2D tex)
        {
            for(int i = 0; i < avatarsPerRow; i++)
            {
                for(int j = 0; j < avatarsPerRow; j++)
                {
                    // Cells are scanned with i outer and j inner, so the first empty cell in that
                    // order is taken.
                    if (this.bitmaps[i][j] == null) 
                    {
                        // free this one!
                        TDBitmap bitmap = ScriptableObject.CreateInstance(typeof(TDBitmap)) as TDBitmap;
                        // The name encodes the cell as "i,j", and CopyPicture parses it back to
                        // find where to write pixels. Renaming the bitmap breaks the copy.
                        bitmap.name = i.ToString() + "," + j.ToString();
                        
                        bitmap.SizeInTexels = new Vector2(avatarSize, avatarSize);
                            
                        bitmap.Atlas = this.atlas;
    
                        // Uvs are in random order no point in via tex2D.GetPixel :( :(
                        bitmap.SetUVs(i*avatarSize, this.atlas.texture.height-avatarSize-(avatarSize*j), avatarSize, avatarSize, false, new Vector2(atlasSize, atlasSize));
                        
                        this.atlas.bitmaps.Add(bitmap);
                        
                        // Transfer the picture, MUST be called after changing the TDBitmap and adding it to the atlas.
                        CopyPicture(tex, bitmap);
                        this.numBitmaps++;
                        
                        // It can now be moved around.
                        this.bitmaps[i][j] = bitmap;
                        return bitmap;
                    }
                }
            }
            
            return null;
        }
        
        /// <summary>
        /// Writes a 50x50 block into the owning atlas texture at the cell named in dest.name.
        /// dest.Atlas must be set. A null source writes default colours.
        /// </summary>
        public static void CopyPicture(Texture2D source, TDBitmap dest)
        {
            Color[] colors;
            if (source == null) 
                colors = new Color[avatarSize*avatarSize];
            else
                colors = UtilsTexture.GetShrinkAvgColors(source, avatarSize, avatarSize);
            
            string[] parts = dest.name.Split(new char[]{','});
            int row = int.Parse(parts[0]);
            int col = int.Parse(parts[1]);
            // For example, the name "2,3" gives a pixel origin of (100,150).
            Vector2 pos = new Vector2(avatarSize*row, avatarSize*col);
            Texture2D texture = (Texture2D)dest.Atlas.texture;
            texture.SetPixels((int)(pos.x+0.5f), (int)(pos.y+0.5f), avatarSize, avatarSize, colors, 0);
            // Apply uploads the whole 512x512 atlas on every single copy.
            texture.Apply();
        }
    }
}
