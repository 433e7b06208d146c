/*
 * Specializes the content loader for textures. It takes the texture from the download, hands it
 * out typed, and destroys it on disposal.
 */
using UnityEngine;

public class TextureContentLoader : ContentLoader 
{
    public override void DisposeOfContent(bool removeSceneReferences = false)
    {
        if(_content != null)
        {
            Object.Destroy(_content as Texture2D);
            _content = null;
        }
    }

    public override void GetContentFromWWW()
    {
        if(_www != null)
        {
            _content = _www.texture;
        }
    }

    public Texture2D GetTexture()
    {
        return _content as Texture2D;
    }
}
