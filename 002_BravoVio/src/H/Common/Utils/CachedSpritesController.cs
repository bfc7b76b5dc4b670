using System;
using System.Collections;
using System.Collections.Generic;
using H.Framework.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace H.Common.Utils {
    public class CachedSpritesController : Singleton<CachedSpritesController> {
        private Dictionary<string, Sprite> quickAccessSprites = new Dictionary<string, Sprite>();
        
        public void GetSprite(string url, UnityAction<Sprite> onSpriteFetched, bool useCache) {
            StartCoroutine(FetchSpriteFromUrl(url, onSpriteFetched, useCache));
        }

        public bool TryGetMemoryCacheSprite(string url, out Sprite sprite) {
            if (quickAccessSprites.ContainsKey(url))
                sprite = quickAccessSprites[url];
            else
                sprite = null;
            
            return sprite != null;
        }

        public void MemoryCacheSprite(string url, UnityAction<Sprite> onSpriteFetched = null) {
            if (onSpriteFetched != null && quickAccessSprites.ContainsKey(url)) {
                onSpriteFetched(quickAccessSprites[url]);
                return;
            }

            GetSprite(url, (sprite) => {
                // A failed fetch (null) is not kept, so the next call tries again.
                if (sprite != null)
                    quickAccessSprites[url] = sprite;
                onSpriteFetched?.Invoke(sprite);
            }, true);
        }

        private IEnumerator FetchSpriteFromUrl(string url, UnityAction<Sprite> onSpriteFetched, bool useCache) {
            if (!url.StartsWith("http") && !url.StartsWith("https")) {
                Debug.LogWarning("Wrong sprite url: " + url);
                yield break;
            }

            var filePath = useCache ? PrepareLocalPath(url) : url;
#if !UNITY_WEBGL || UNITY_EDITOR
            if (useCache && System.IO.File.Exists(filePath)) {
                using WWW localDownloadingProcess = new WWW("file://" + filePath);
                yield return localDownloadingProcess;
                // Each read of texture makes a new texture, so it is read once.
                Texture2D localTexture = localDownloadingProcess.texture;
                if (string.IsNullOrEmpty(localDownloadingProcess.error) && localTexture != null) {
                    Sprite sprite = CreateSpriteFromTexture(localTexture);
                    onSpriteFetched(sprite);
                    yield break;
                }
            }
#endif

            using WWW downloadingProcess = new WWW(url);
            yield return downloadingProcess;
            Texture2D texture = downloadingProcess.texture;
            if (string.IsNullOrEmpty(downloadingProcess.error) && texture != null) {
                Sprite sprite = CreateSpriteFromTexture(texture);
                onSpriteFetched(sprite);

#if !UNITY_WEBGL || UNITY_EDITOR
                if (useCache) {
                    SaveTextureInLocalData(texture, filePath);
                }
#endif
            } else {
                Debug.LogWarning("Sprite fetch failed: " + url + " " + downloadingProcess.error);
                onSpriteFetched(null);
            }
        }
        
        private string PrepareLocalPath(string url) {
            string path = url.Replace("https", string.Empty).Replace("http", string.Empty).Replace(":", string.Empty).Replace("//", string.Empty);
            int questionMarkPosition = path.LastIndexOf("?");
            if (questionMarkPosition > 0) {
                path = path.Substring(0, questionMarkPosition);
            }
            path = Application.persistentDataPath + "/DorraniaCache/" + path;
            return path;
        }
        
        private Sprite CreateSpriteFromTexture(Texture2D texture) {
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        private void SaveTextureInLocalData(Texture2D texture, string path) {
            var dirs = path.Split('/');
            var dirPath = dirs[0];
            for (int i = 1; i < dirs.Length - 1; i++) {
                dirPath += "/" + dirs[i];
                if (!System.IO.Directory.Exists(dirPath))
                    System.IO.Directory.CreateDirectory(dirPath);
            }

            byte[] bytes;
            if (path.Contains(".jpg") || path.Contains("jpeg")) {
                bytes = texture.EncodeToJPG();
            } else {
               bytes = texture.EncodeToPNG();
            }
            
            System.IO.File.WriteAllBytes(path, bytes);
        }
    }
}
