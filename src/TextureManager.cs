/*
 * Caches loaded textures by file name, so each file is read from disk once and shared by every
 * object that asks for it.
 */
using SlimDX.Direct3D11;
using System.Collections.Generic;

using Device = SlimDX.Direct3D11.Device;

namespace LittleBigTable
{
    public class TextureBind
    {
        public string FileName;
        public Texture2D Texture;
    }
    
    public class TextureManager
    {
        private List<TextureBind> TextureBindList;
        public TextureManager()
        {
            TextureBindList = new List<TextureBind>();
        }
        /// <summary>
        /// Searches the list linearly for an exact name match. On a miss it loads the file, stores
        /// it and returns it, so a second request for the same name returns the same Texture2D.
        /// Entries are only ever added here, never removed.
        /// </summary>
        public Texture2D MatchTextures(Device device,string Name)
        {
            for(int n=0; n < TextureBindList.Count; n++)
            {
                if (TextureBindList[n].FileName == Name)
                {
                    return TextureBindList[n].Texture;
                }
            }
            var surfaceTemp = Texture2D.FromFile(device, Name);  //关联下一张图。
            TextureBind mytexture = new TextureBind();
            mytexture.FileName = Name;
            mytexture.Texture = surfaceTemp;
            TextureBindList.Add(mytexture);
            return mytexture.Texture;
        }
    }

   
}
