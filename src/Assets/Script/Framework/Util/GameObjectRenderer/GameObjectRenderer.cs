/*
 * Renders game objects into Texture2D snapshots by placing a copy of each one in front of an
 * offscreen camera and reading the pixels back. A batch call builds an anchor object holding a
 * copy of the main camera with a 512×512 render texture, then renders the items one after another.
 * Each item's coroutine calls OnTextureComplete, which stores the texture and starts the next
 * index; after the last one it passes the array to the callback and tears the setup down. Batch
 * state lives in instance fields, so one instance handles one batch at a time. RenderEndGameImage
 * is a separate path that uses its own temporary camera.
 */
using System;
using System.Collections;
using Assets.Script.Framework.SceneAttach;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.Framework.Util.GameObjectRenderer
{
    public class GameObjectRenderer
    {
        private Camera _renderCamera;
        private GameObject _cloneGameObject;
        private GameObject _anchorGameObject;
        private int _totalCount;
        private int _count;
        private Action<Texture2D[]> _onRenderComplete;

        private Texture2D[] _textures;
        private GameObject[] _gameObjects;
        private Rect[] _rects;


        /// <summary>
        /// Precondition: rects needs at least as many entries as arr, since index i reads rects[i];
        /// the textures come back in the same order as arr.
        /// </summary>
        public void RenderGameObjectsToTexture2D(GameObject[] arr, Rect[] rects, Action<Texture2D[]> onComplete)
        {
            _totalCount = arr.Length;
            _count = 0;
            _gameObjects = arr;
            _rects = rects;
            _onRenderComplete = onComplete;
            _textures = new Texture2D[_totalCount];

            _anchorGameObject = new GameObject("_GameObjectRenderer");
            // The anchor, and the camera parented to it, sit 1000 units along x from the origin.
            _anchorGameObject.transform.localPosition = new Vector3(1000f, 0f);

            _renderCamera = CloneMainCamera(_anchorGameObject.transform);
            _renderCamera.gameObject.transform.localPosition = Camera.main.gameObject.transform.localPosition;
            // Every capture is cut from this 512×512 target, so a rect larger than 512 in either
            // dimension does not fit inside it.
            _renderCamera.targetTexture = new RenderTexture(512, 512, 32, RenderTextureFormat.ARGB32);
            _renderCamera.targetTexture.Create();
            RenderIndex(0);

        }

        void RenderIndex(int index)
        {
            SceneAttachment.AttachCoroutine(RenderGameObjectToTexture2D(_renderCamera,_gameObjects[index],_rects[index],OnTextureComplete));
        }

        void OnTextureComplete(Texture2D texture2D)
        {
            // _count equals the index just rendered, because the next RenderIndex starts only from
            // here, after the previous texture has arrived.
            _textures[_count] = texture2D;
            _count++;
            if (_count >= _totalCount)
            {
                _onRenderComplete.Invoke(_textures);
                // Clear runs after the callback, so the caller receives the array before the field
                // is nulled; the array and its textures are not destroyed.
                Clear();
            }
            else
            {
                RenderIndex(_count);
            }
        }

        void Clear()
        {
            _renderCamera.targetTexture.Release();
            UnityEngine.Object.DestroyImmediate(_renderCamera.targetTexture);
            _gameObjects = null;
            _rects = null;
            _textures = null;
            // Destroying the anchor also removes the cloned camera, which is its child.
            UnityEngine.Object.DestroyImmediate(_anchorGameObject);
        }

        IEnumerator RenderGameObjectToTexture2D(Camera cam, GameObject go, Rect rect, Action<Texture2D> onComplete)
        {
            _cloneGameObject = UnityEngine.Object.Instantiate( go, Vector3.zero, Quaternion.identity);
            // Centres the clone in a width×height box at the top-left of the camera view: for a
            // 100×100 rect and a pixelHeight of 512 the screen point is (50, 462).
            var pos = cam.ScreenToWorldPoint(new Vector3((rect.width / 2), cam.pixelHeight - (rect.height / 2)));
            pos = new Vector3(pos.x,pos.y,0);
            _cloneGameObject.transform.position = pos;
            _cloneGameObject.transform.localScale = Vector3.one;
            _renderCamera.Render();
            yield return new WaitForEndOfFrame();

            RenderTexture saveActive = RenderTexture.active;
            RenderTexture.active = cam.targetTexture;
            float width = rect.width;
            float height = rect.height;

            Texture2D texture = new Texture2D((int) width, (int) height, TextureFormat.ARGB32, false);

            var version = SystemInfo.graphicsDeviceVersion.ToLower();
            Rect renderRect;
            // The read offset depends on the graphics API named in the device string: "direct" or
            // "metal" read from y = 0, and others from pixelHeight − height, for example 512 − 100
            // = 412, so that each API's texture origin yields the same top-left region.
            if (version.Contains("direct") || version.Contains("metal"))
            {
                renderRect = new Rect(0, 0, width, height);
            }
            else
            {
                renderRect = new Rect(0, (int) (cam.pixelHeight - height), width, height);
            }

            texture.ReadPixels(renderRect, 0, 0);
            texture.Apply();

            UnityEngine.Object.DestroyImmediate(_cloneGameObject);

            // Restores whichever render texture was active before the read.
            RenderTexture.active = saveActive;
            onComplete(texture);
        }

        /// <summary>
        /// Renders the end game image.
        /// </summary>
        public IEnumerator RenderEndGameImage(GameObject go, string message, Action<Texture2D> OnComplete)
        {
            // Precondition: go has a Canvas component, and its second child has a Text component
            // that receives message; the clone is drawn through a fresh 600×600 camera target and
            // read back as RGB24, which drops alpha.
            int width = 600;
            int height = 600;
            int depth = 24;

            GameObject camObject = new GameObject();
            camObject.name = "_CaptureCamera";
            Camera cam = camObject.AddComponent<Camera>();

            GameObject goClone = UnityEngine.Object.Instantiate(go);
            goClone.transform.GetChild(1).GetComponent<Text>().text = message;
            goClone.GetComponent<Canvas>().worldCamera = cam;
            goClone.transform.localScale = Vector3.one;

            RenderTexture rTexture = new RenderTexture(width, height, depth);
            rTexture.name = "_EndGameImage";
            cam.targetTexture = rTexture;

            // The capture happens only after these two yields, so OnComplete is never invoked
            // during the first step of the coroutine.
            yield return null;

            yield return new WaitForEndOfFrame();

            cam.Render();

            UnityEngine.Debug.Break();

            RenderTexture.active = rTexture;

            Texture2D gTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
            gTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            gTexture.Apply();
            // The active render texture is reset to null, not to whatever was active before.
            RenderTexture.active = null;

            cam.targetTexture.Release();

            // Everything created for the capture is destroyed before OnComplete runs, and the
            // callback receives only the Texture2D.
            UnityEngine.Object.DestroyImmediate(cam.targetTexture);
            UnityEngine.Object.DestroyImmediate(goClone);
            UnityEngine.Object.DestroyImmediate(camObject);
            OnComplete(gTexture);
        }

        /// <summary>
        /// Needs Camera.main to exist; the copy takes all of its settings, and SetParent with false
        /// keeps the local coordinates relative to the anchor.
        /// </summary>
        private Camera CloneMainCamera(Transform parent)
        {
            GameObject camObject = new GameObject("_GameObjectRendererCamera");
            camObject.transform.SetParent(parent, false);
            Camera mainCamera = Camera.main;
            Camera targetCamera = camObject.AddComponent<Camera>();
            targetCamera.CopyFrom(mainCamera);
            return targetCamera;
        }
    }
}
