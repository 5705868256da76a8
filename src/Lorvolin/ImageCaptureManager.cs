/*
 * Turns camera output or render textures into readable Texture2D images, trims them around their
 * centre, blends two same-sized images and saves one as a PNG on the device. Saving runs as a
 * coroutine, so the class comes from a singleton MonoBehaviour that can start coroutines. Once the
 * file has been written, the coroutine waits up to two seconds for it to appear before handing
 * back the path.
 */
using CommonLibrary;
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Lorvolin
{
	/// <summary>
	/// 画像キャプチャを取るクラス.
	/// </summary>
	public class ImageCaptureManager : SingletonMonoBehaviour<ImageCaptureManager>
	{
        /// <summary>
        /// 指定した　Camera　を使って　Texture2D　を作成する
        /// </summary>
        /// <returns>作成したTexture2D</returns>
        /// <param name="camera">Target Camera</param>
        /// <param name="width">横幅</param>
        /// <param name="height">縦幅</param>
        public Texture2D CaptureTexture2D(Camera camera, int width = 1334, int height = 750)
		{
			// The 24 requests a depth buffer so the camera can depth-test while it renders
			// off-screen.
			var renderTexture = new RenderTexture (width, height, 24, RenderTextureFormat.ARGB32);
			camera.targetTexture = renderTexture;
			Texture2D screenShotTexture = new Texture2D (width, height, TextureFormat.ARGB32, false);

			camera.Render ();

			// ReadPixels copies from whatever RenderTexture is active, so the target must be made
			// active before reading.
			RenderTexture.active = renderTexture;
			screenShotTexture.ReadPixels (new Rect (0, 0, width, height), 0, 0);
			screenShotTexture.Apply ();

			// Restoring the camera target lets the camera draw to the screen again. Destroying the
			// render texture frees its GPU memory, since only the copy in screenShotTexture is
			// returned.
			camera.targetTexture = null;
			RenderTexture.active = null;
			GameObject.DestroyImmediate (renderTexture);

			return screenShotTexture;
		}

        /// <summary>
        /// 指定した RenderTexture を使って Texture2D を作成する
        /// </summary>
        /// <returns>作成した Texture2D</returns>
        /// <param name="renderTexture">RenderTexture</param>
        public Texture2D GetTexture2DFromRenderTexture(RenderTexture renderTexture)
        {
            var screenShotTexture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
            RenderTexture.active = renderTexture;
            screenShotTexture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            screenShotTexture.Apply();
            // Resetting the active target keeps later ReadPixels calls or screen rendering from
            // reading this texture. The caller still owns renderTexture and must release it.
            RenderTexture.active = null;
            return screenShotTexture;
        }

		/// <summary>
		/// Texture2D を切り抜く
		/// </summary>
		/// <returns>切り抜いたTexture2D</returns>
		/// <param name="baseTexture">切り抜き元の Texture2D.</param>
		/// <param name="rect">中心からの切り抜き範囲.</param>
		public Texture2D TrimTexture2D(Texture2D baseTexture, Rect rect)
		{
			var width = (int)rect.width;
			var height = (int)rect.height;

			// Integer halves centre the cut, then the rect offset shifts it. For a 1334x750 base
			// with rect x 10, y -20, width 400, height 300: startX = 667 - 200 + 10 = 477 and
			// startY = 375 - 150 - 20 = 205. The whole region must lie inside the base texture.
			var startX = Mathf.FloorToInt(baseTexture.width / 2 - width / 2 + (int)rect.x);
			var startY = Mathf.FloorToInt(baseTexture.height / 2 - height / 2 + (int)rect.y);

			// RGB24 has no alpha channel, so any transparency in the cut area is dropped.
			Texture2D trimmedTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
			Color[] pixels = baseTexture.GetPixels(startX, startY, width, height);
			trimmedTexture.SetPixels(pixels);
			trimmedTexture.Apply();

			return trimmedTexture;
		}

		/// <summary>
		/// Texture2D を渡して、画像キャプチャを指定すことを行う(端末内に保存).
		/// </summary>
		/// <param name="imageName">画像名.</param>
		/// <param name="screenshot">捕獲画像.</param>
		/// <param name="onCompleted">完了時のデリゲート.</param>
		/// <param name="onError">失敗時のデリゲート.</param>
		public void SaveTexture2D(string imageName, Texture2D screenshot, Action<string> onCompleted, Action onError)
		{
			// Returns at once. The outcome arrives later through one of the two callbacks.
			StartCoroutine (CaptureImageAndSave (imageName, screenshot, onCompleted, onError));
		}

        /// <summary>
        /// 画像撮影を行う（端末に保存）
        /// </summary>
        /// <param name="imageName">保存される画像名</param>
        /// <param name="screenshot">保存する画像</param>
        /// <param name="onCompleted">完了した時の動作</param>
        /// <param name="onError">エラーに成った時の動作</param>
        /// <returns>Coroutine</returns>
        private IEnumerator CaptureImageAndSave(string imageName, Texture2D screenshot, Action<string> onCompleted, Action onError)
        {
            string imagePath = Path.Combine(Application.persistentDataPath, imageName);

            // C# does not allow yield inside a try block that has a catch, so the outcome is
            // carried out of the try in this flag.
            bool isErrorOccured = false;

            try
            {
                var path = Directory.GetParent(imagePath);
                if (!Directory.Exists(path.FullName))
                {
                    Directory.CreateDirectory(path.FullName);
                }
                // File.Delete does nothing when the file is absent, so only an existing image is
                // removed before the new one is written.
                File.Delete(imagePath);
                // imagePath is already absolute, so the Path.Combine inside SaveTexture2DToFile
                // returns it unchanged.
                SaveTexture2DToFile(screenshot, imagePath);
            }
            catch (System.Exception)
            {
                onError.Invoke();
                isErrorOccured = true;
            }

            if (!isErrorOccured)
            {
                var latency = 0.0f;
                var latencyLimit = 2.0f;

                // Waits frame by frame for up to 2 seconds of game time. onCompleted still runs
                // with the path if the file never shows up within that time.
                while (latency < latencyLimit)
                {
                    if (File.Exists(imagePath))
                    {
                        break;
                    }
                    latency += UnityEngine.Time.deltaTime;
                    yield return null;
                }

                // 完了時のデリゲート
                onCompleted.Invoke(imagePath);
            }
        }

		/// <summary>
		/// 指定したテクスチャを persistentDataPath 以下に png 保存する.
		/// </summary>
		/// <param name="texture">Texture.</param>
		/// <param name="fileName">File name.</param>
		private string SaveTexture2DToFile(Texture2D texture, string fileName)
        {
			string path = Path.Combine(Application.persistentDataPath, fileName);
            // The texture must be readable for PNG encoding to succeed.
            var bytes = texture.EncodeToPNG();
	        File.WriteAllBytes(path, bytes);
            return path;
		}

		/// <summary>
		/// Merges the textures.
		/// </summary>
		/// <returns>The textures.</returns>
		/// <param name="baseTexture">Target merge texture2d under.</param>
		/// <param name="additiveTexture">Target merge textre2d over.</param>
		public Texture2D MergeTextures(Texture2D baseTexture, Texture2D additiveTexture)
		{
			// Returns null when the sizes differ, because the pixel arrays are paired index by
			// index.
			if (baseTexture.width != additiveTexture.width || baseTexture.height != additiveTexture.height)
			{
				return null;
			}

			var underPixels = baseTexture.GetPixels();
			var overPixels = additiveTexture.GetPixels();

			var mergedTexture = new Color[underPixels.Length];

			for (var i = 0; i < underPixels.Length; i++)
			{
				var under = underPixels[i];
				var over = overPixels[i];
				// Standard over blending, applied to all four channels. An under pixel of
				// (1,0,0,1) and an over pixel of (0,0,1,0.25) give (0.75,0,0.25,0.8125).
				var merged = under * (1 - over.a) + over * over.a;
                mergedTexture[i] = merged;
			}

			Texture2D completeTexture2d = new Texture2D(baseTexture.width, baseTexture.height, TextureFormat.ARGB32, false);
			completeTexture2d.SetPixels (mergedTexture);
			completeTexture2d.Apply ();

			return completeTexture2d;
		}
	}
}
