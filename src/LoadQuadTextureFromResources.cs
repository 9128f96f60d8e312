using UnityEngine;

// This is a utility component that pulls an image from Resources and inserts it into the parent mesh.
public class LoadQuadTextureFromResources : MonoBehaviour
{
    public enum When
    {
        AWAKE,
        ON_ENABLE_DISABLE,
        AWAKE_AND_ON_ENABLE_DISABLE,
    }
    public string imagePathname;
    public When loadWhen;
    public bool unloadAssetOnDestroy = true;
    public bool ignoreFirstDisable;

    private Texture loadedTexture;
    /// <summary>
    /// When set, the enable right after Awake loads nothing; loading starts from the second enable.
    /// </summary>
    public bool ignoreFirstEnable;

    // Load our texture.
    private void Awake()
    {
        // AWAKE mode loads once and only unloads in OnDestroy.
        switch (loadWhen)
        {
            case When.AWAKE:
            case When.AWAKE_AND_ON_ENABLE_DISABLE:
                LoadTexture();
                break;
        }
    }

    // Load our texture.
    private void OnEnable()
    {
        if (ignoreFirstEnable)
        {
            ignoreFirstEnable = false;
        }
        else
        {
            switch (loadWhen)
            {
                case When.ON_ENABLE_DISABLE:
                case When.AWAKE_AND_ON_ENABLE_DISABLE:
                    LoadTexture();
                    break;
            }
        }
    }

    // Unload the texture from its resource.    
    private void OnDisable()
    {
        if (ignoreFirstDisable)
        {
            ignoreFirstDisable = false;
        }
        else
        {
            switch (loadWhen)
            {
                case When.ON_ENABLE_DISABLE:
                case When.AWAKE_AND_ON_ENABLE_DISABLE:
                    if (loadedTexture != null)
                    {
                        // Detach the texture from the renderer's material before unloading, so the
                        // material holds no unloaded asset.
                        gameObject.renderer.material.mainTexture = null;
                        Resources.UnloadAsset(loadedTexture);
                        loadedTexture = null;
                    }
                    break;
            }
        }
    }

    private void LoadTexture()
    {
        // Repeated enables do not reload; OnDisable nulls this, so the next enable loads again.
        if (loadedTexture != null)
        {
            return;
        }

        // use low-resolution textures on low-end systems
        if (TelneTro.DeviceQualityController.Instance.CrrentQualityLevel == TelneTro.DeviceQualityController.QualityLevel.Low)
        {
            // On Low quality it tries the "_LOW" variant first, e.g. "Menu/Bg_LOW" for "Menu/Bg",
            // and falls back to the full path if that fails.
            loadedTexture = Resources.Load(imagePathname + "_LOW") as Texture;
        }

        if (loadedTexture == null)
        {
            loadedTexture = Resources.Load(imagePathname) as Texture;
        }

        if (loadedTexture != null)
        {
            gameObject.renderer.material.mainTexture = loadedTexture;
        }
        else
        {
            Debug.LogError(GetType() + ".Awake() texture(" + imagePathname + ") is null");
        }
    }

    private void OnDestroy()
    {
        // After an OnDisable unload this is null, so the asset is not unloaded twice.
        if (unloadAssetOnDestroy && loadedTexture != null)
        {
            Resources.UnloadAsset(loadedTexture);
        }
    }
}
