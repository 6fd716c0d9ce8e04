/*
 * Builds the script-facing `http` module and `Image` class as maps of intrinsics. Each is created
 * on first request and cached in a static field. Every HTTP verb starts a UnityWebRequest on its
 * first invocation and returns the wrapped async operation as an unfinished result. Later
 * invocations pass it to WebRequestHelper, which polls until the request completes and then turns
 * the body into an image, sound, string or raw-data map according to Content-Type. Image methods
 * find the ImageHandle stored under `_handle` in the `self` map and work on its Texture2D, keeping
 * or discarding its cached pixel array. TextureToImage is the shared step that wraps any texture
 * as an image map.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Miniscript;
using System.Linq.Expressions;
using RuntimeAudioClipLoader;
using UnityEngine.Networking;
using static MiniMicroIntrinsicsAsync;
public partial class MiniMicroAPI : MonoBehaviour {
    /// <summary>
    /// Returns the cached module after the first call, so all four verbs are registered only once.
    /// </summary>
    static ValMap HttpModule() {
        if (httpModule != null) return httpModule;
        httpModule = new();
        httpModule.assignOverride = DisallowAllAssignment;
        Intrinsic f;
        f = Intrinsic.Create("");
        f.AddParam("url");
        f.AddParam("headers");
        // Runs once with a null partialResult to start the request. A result built with `false` is
        // not finished, so the interpreter calls this code again, passing that result back. Each
        // later call decides what to resume from the wrapped object's type.
        f.code = (context, partialResult) => {
            if (partialResult == null)
            {
                UnityWebRequest www = UnityWebRequest.Get(context.GetLocalString("url"));
                // Headers are optional. A value that is not a map is ignored, and every key and
                // value is sent as its string form.
                if (context.GetLocal("headers") is ValMap headers)
                {
                    foreach(var header in headers.map) // key, value -> server
                    {
                        www.SetRequestHeader(header.Key.ToString(), header.Value.ToString());
                    }
                }
                var op = www.SendWebRequest();

                // The wrapped async operation is the only state carried between invocations of
                // this intrinsic.
                return new Intrinsic.Result(new ValWrapper(op), false);
            }
            else if (((ValWrapper)partialResult.result).content is UnityWebRequestAsyncOperation)
            {
                return WebRequestHelper(partialResult);
            }
            else if(((ValWrapper)partialResult.result).content is AudioLoader)
            {
                return ContinueAsyncSoundLoader(partialResult);
            }
            else
            {
                // Any other wrapped object ends the call with null.
                Debug.Log("Unknown partial result in http.get");
                return Intrinsic.Result.Null;
            }
        };
        httpModule["get"] = f.GetFunc();
        f = Intrinsic.Create("");
        f.AddParam("url");
        f.AddParam("headers");
        f.code = (context, partialResult) => {
            if (partialResult == null)
            {
                UnityWebRequest www = UnityWebRequest.Delete(context.GetLocalString("url"));
                // UnityWebRequest.Delete creates no download handler. Without this one,
                // WebRequestHelper would find no handler and return null instead of the response
                // body.
                www.downloadHandler = new DownloadHandlerBuffer();
                if (context.GetLocal("headers") is ValMap headers)
                {
                    foreach (var header in headers.map) // key, value -> server
                    {
                        www.SetRequestHeader(header.Key.ToString(), header.Value.ToString());
                    }
                }
                var op = www.SendWebRequest();

                return new Intrinsic.Result(new ValWrapper(op), false);
            }
            else
            {
                return WebRequestHelper(partialResult);
            }
        };
        httpModule["delete"] = f.GetFunc();
        f = Intrinsic.Create("");
        f.AddParam("url");
        f.AddParam("data");
        f.AddParam("headers");
        f.code = (context, partialResult) => {
            if (partialResult == null)
            {
                UnityWebRequest www = null;
                string targetString = context.GetLocalString("url");
                var data = context.GetLocal("data");
                // A map whose `_handle` wraps BinaryData is sent as raw bytes. Any other map falls
                // through to be sent as its string form.
                if ((data is ValMap dataValMap))
                {
                    BinaryData binaryData = null;
                    if (dataValMap["_handle"] is ValWrapper vw) binaryData = vw.content as BinaryData;
                    if (binaryData != null)
                    {
                        www = UnityWebRequest.Put(targetString, binaryData.bytes);
                    }
                }

                // A null `data` becomes the empty string, so PUT always has a body.
                if (www == null) www = UnityWebRequest.Put(targetString, (data ?? ValString.empty).ToString());

                if (context.GetLocal("headers") is ValMap headers)
                {
                    foreach (var header in headers.map) // key, value -> server
                    {
                        www.SetRequestHeader(header.Key.ToString(), header.Value.ToString());
                    }
                }
                var op = www.SendWebRequest();

                return new Intrinsic.Result(new ValWrapper(op), false);
            }
            else
            {
                return WebRequestHelper(partialResult);
            }
        };
        httpModule["put"] = f.GetFunc();
        f = Intrinsic.Create("");
        f.AddParam("url");
        f.AddParam("data");
        f.AddParam("headers");
        f.code = (context, partialResult) => {
            if (partialResult == null)
            {
                string targetString = context.GetLocalString("url");
                var data = context.GetLocal("data");
                UnityWebRequest www;
                // Map data is sent as a multipart form. Each entry that is a binary-data map
                // becomes a binary field; every other entry becomes a text field holding the
                // value's string form.
                if (data is ValMap dataValMap)
                {
                    var form = new WWWForm();
                    foreach (var snippet in dataValMap.map)
                    {
                        var val = snippet.Value;
                        var isBinary = false;
                        if (val is ValMap valValMap)
                        {
                            BinaryData binaryData = null;
                            if (valValMap["_handle"] is ValWrapper vw) binaryData = vw.content as BinaryData;
                            if (binaryData != null)
                            {
                                form.AddBinaryData(snippet.Key.ToString(), binaryData.bytes);
                                isBinary = true;
                            }
                        }
                        if (!isBinary) form.AddField(snippet.Key.ToString(), val.ToString());
                    }

                    www = UnityWebRequest.Post(targetString, form);
                    // Copies the form's own Content-Type, which carries the multipart boundary
                    // that matches the body.
                    www.SetRequestHeader("Content-Type", form.headers["Content-Type"]);
                }
                else
                {
                    // Non-map data is sent as a raw string body. The request is built with Put and
                    // then switched to the POST method.
                    www = UnityWebRequest.Put(targetString, (data ?? ValString.empty).ToString());
                    www.method = "POST";
                }


                // Custom headers are applied after the body is set up, in the same way as for the
                // other verbs.
                if (context.GetLocal("headers") is ValMap headers)
                {
                    foreach (var header in headers.map) // key, value -> server
                    {
                        www.SetRequestHeader(header.Key.ToString(), header.Value.ToString());
                    }
                }
                var op = www.SendWebRequest();

                return new Intrinsic.Result(new ValWrapper(op), false);

            }
            else
            {
                return WebRequestHelper(partialResult);
            }
        };
        httpModule["post"] = f.GetFunc();

        return httpModule;
    }
    /// <summary>
    /// Picks a decoder from the last three characters of clipName, which callers pass as the
    /// request URL. For example, "…/beep.WAV" gives "wav" after lowercasing. A name of three
    /// characters or fewer is used whole, and any other ending keeps the config's default format.
    /// </summary>
    static Intrinsic.Result ReturnAsyncSoundLoader(byte[] data, string clipName)
    {
        var Settings = new AudioLoaderConfig();
        Settings.DataStream = new MemoryStream(data);
        var fileType = clipName.Length > 3 ? StringUtils.Right(clipName, 3) : clipName;
        fileType = fileType.ToLowerInvariant();
        if (fileType == "ogg") Settings.AudioFormat = SelectDecoder.Ogg;
        else if (fileType == "wav") Settings.AudioFormat = SelectDecoder.WAV;

        AudioLoader audioLoader = new AudioLoader(Settings);

		audioLoader.StartLoading();
		var audioClip = audioLoader.AudioClip;
        // If the loader yields no clip, the request ends with null.
        if(audioClip == null) {return Intrinsic.Result.Null;}

		audioClip.name = clipName;
		// While decoding is still running, the loader itself is returned as an unfinished result,
		// and ContinueAsyncSoundLoader resumes it on later calls.
		if (!audioLoader.IsLoadingDone)
			return new Intrinsic.Result(new ValWrapper(audioLoader), false);
		// The finished sound is a Sound-class map holding the clip and its length in seconds.
		return new Intrinsic.Result(new ValMap
        {
			map =
			{
				[ValString.magicIsA] = SoundClass(),
				[_handle] = new ValWrapper(audioLoader.AudioClip),
				[_duration] = new ValNumber(audioLoader.AudioClip.length)
			}
        }, true);
    }
    /// <summary>
    /// Polls the loader. It returns the same unfinished result until loading is done, then builds
    /// the same Sound map as ReturnAsyncSoundLoader.
    /// </summary>
    static Intrinsic.Result ContinueAsyncSoundLoader(Intrinsic.Result partialResult)
    {
        var audioLoader = ((ValWrapper)partialResult.result).content as AudioLoader;
        if (!audioLoader.IsLoadingDone)
            return partialResult;
        
        return new Intrinsic.Result(new ValMap
        {
            map =
			{
				[ValString.magicIsA] = SoundClass(),
				[_handle] = new ValWrapper(audioLoader.AudioClip),
                [_duration] = new ValNumber(audioLoader.AudioClip.length)
			}
        }, true);
    }
    /// <summary>
    /// Resumes a pending request. It returns the same partialResult while the request is running,
    /// then converts the finished response.
    /// </summary>
    static Intrinsic.Result WebRequestHelper(Intrinsic.Result partialResult)
    {
        UnityWebRequestAsyncOperation op = ((ValWrapper)partialResult.result).content as UnityWebRequestAsyncOperation;

        // Errors are checked before completion, so a failure ends the call at once with the error
        // text as a plain string result rather than null.
        if (op.webRequest.isNetworkError || op.webRequest.isHttpError)
            return new Intrinsic.Result(op.webRequest.error);
        if (!op.isDone)
        {
            return partialResult;
        }
        else
        {
            var headers = op.webRequest.GetResponseHeaders();
            var handler = op.webRequest.downloadHandler;
            if (handler == null)
            {
                Debug.Log("No download handler");
                return Intrinsic.Result.Null;
            }
            // An empty body gives null whatever its declared type.
            byte[] data = op.webRequest.downloadHandler.data;
            if (data.Length == 0)
                return Intrinsic.Result.Null;
            string mimeType = null;
            // A response without a Content-Type header gives an error string instead of a value.
            if (!headers.TryGetValue("Content-Type", out mimeType))
            {
                return new Intrinsic.Result("Error: Content-Type not found");
            }

            // Types are matched by prefix or substring. For example, "image/png" becomes an image,
            // "application/json" contains "json" and becomes text, and "application/octet-stream"
            // matches nothing and becomes raw data.
            if (mimeType.StartsWith("image"))
            {
                // The 2×2 size is only a starting point, because LoadImage resizes the texture to
                // the decoded image. Point filtering and clamping match the textures created by
                // `Image.create`.
                var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                tex.LoadImage(data);
                tex.anisoLevel = 1;
                tex.filterMode = FilterMode.Point;
                tex.wrapMode = TextureWrapMode.Clamp;
                // The URL is stored as the image's path and name.
                return new Intrinsic.Result(TextureToImage(tex, op.webRequest.url), true);
            }
            else if (mimeType.StartsWith("audio"))
            {
                return ReturnAsyncSoundLoader(data, op.webRequest.url);
            }
            else if (mimeType.StartsWith("text") || mimeType.Contains("javascript") || mimeType.Contains("xml") || mimeType.Contains("json"))
            {
                return new Intrinsic.Result(System.Text.Encoding.UTF8.GetString(data, 0, data.Length));
            }
            else // unknown mime type
            {
                // Unrecognized types keep their bytes in a RawData map, so scripts can still read
                // the payload.
                var map = new ValMap();
                map.SetElem(ValString.magicIsA, RawDataClass());
                map.map[_handle] = new ValWrapper(new BinaryData(data, true));
                return new Intrinsic.Result(map, true);
            }
        }
    }
    /// <summary>
    /// Builds the Image class once. The class's own `_handle` is null, so instance methods called
    /// on the class itself return null.
    /// </summary>
    public static ValMap ImageClass()
    {
        if (imageClass != null) return imageClass;
        imageClass = new ValMap()
        {
            map = { [_handle] = null }
        };
        Intrinsic f;
        f = Intrinsic.Create("");
        f.AddParam("width", new ValNumber(64));
        f.AddParam("height", new ValNumber(64));
        f.AddParam("color", new ValString("#000000"));
        // Width and height default to 64, and a zero or negative size returns null. The background
        // color is parsed from a hex string and written to every pixel. For example, width 3 and
        // height 2 fill 6 pixels.
        f.code = (context, partialResult) => {
            var width = MiniscriptUtils.GetInt(context.variables, "width", 64);
            var height = MiniscriptUtils.GetInt(context.variables, "height", 64);
            if (width <= 0 || height <= 0) return Intrinsic.Result.Null;
            string color = MiniscriptUtils.GetString(context.variables, "color", "#000000");
            Color32 background = ColorUtils.ToColor32(color);
            var tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
            tex.anisoLevel = 1;
            tex.filterMode = FilterMode.Point;
            tex.wrapMode = TextureWrapMode.Clamp;

            int pixelCount = width * height;
            var pixels = Enumerable.Repeat(background, pixelCount).ToArray();
            tex.SetPixels32(pixels, 0);
            // Apply uploads the filled pixels to the GPU texture before it is wrapped.
            tex.Apply();
            return new Intrinsic.Result(TextureToImage(tex), true);
        };
        imageClass["create"] = f.GetFunc();

        f = Intrinsic.Create("");
        f.AddParam("width", new ValNumber(960));
        f.AddParam("height", new ValNumber(640));
        // Renders the main camera into a texture of the requested size, by default 960×640. Camera
        // settings are changed only for this render and restored afterward.
        f.code = (context, partialResult) => {
            var width = MiniscriptUtils.GetInt(context.variables, "width", 960);
            var height = MiniscriptUtils.GetInt(context.variables, "height", 640);
            if (width <= 0 || height <= 0) return Intrinsic.Result.Null;

            Camera camera = Camera.main;
            // Removes the UI layer from the culling mask so the capture holds only the display
            // content.
            camera.cullingMask &= ~LayerMask.GetMask("UI");
            float orthographicSizeHold = camera.orthographicSize;
            camera.orthographicSize = 3.2f;

            Vector3 positionHold = camera.gameObject.transform.position;
            float yHold = positionHold.y;
            positionHold.y = 4.14f;
            camera.gameObject.transform.position = positionHold;
            Rect rectHold = camera.rect;
            camera.rect = new Rect(0f, 0f, 1f, 1f);

            // The render texture has a 32-bit depth buffer and is destroyed after its pixels are
            // copied.
            RenderTexture rt = new RenderTexture(width, height, 32);

            Texture2D screenShot = new Texture2D(width, height);
            camera.targetTexture = rt;
            camera.Render();
            // ReadPixels reads from the active render texture, so it must be set after the render
            // and before the read.
            RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            camera.targetTexture = null;
            // Turns the UI layer back on and restores the saved orthographic size, camera height
            // and viewport rect.
            camera.cullingMask |= LayerMask.GetMask("UI");
            camera.orthographicSize = orthographicSizeHold;
            positionHold.y = yHold;
            camera.gameObject.transform.position = positionHold;
            camera.rect = rectHold;
            RenderTexture.active = null;
            Destroy(rt);

            // Apply must follow ReadPixels for the copied pixels to reach the GPU texture.
            screenShot.Apply();
            return new Intrinsic.Result(TextureToImage(screenShot), true);
        };

        imageClass["fromScreen"] = f.GetFunc();
        // The class has zero width and height. TextureToImage overrides both on each instance.
        imageClass["width"] = ValNumber.zero;
        imageClass["height"] = ValNumber.zero;
        imageClass.assignOverride = DisallowAllAssignment;
        f = Intrinsic.Create("");
        f.AddParam("self");
        f.AddParam("x", ValNumber.zero);
        f.AddParam("y", ValNumber.zero);
        // Reads straight from the texture and returns the color as a hex string. A `self` that is
        // not an image map gives null.
        f.code = (context, partialResult) => {
            var self = context.GetVar("self") as ValMap;
            if (self == null) return Intrinsic.Result.Null;
            var handleWrapper = self["_handle"] as ValWrapper;
            if (handleWrapper == null || !(handleWrapper.content is ImageHandle imageHandle)) return Intrinsic.Result.Null;
            var x = MiniscriptUtils.GetInt(context.variables, "x");
            var y = MiniscriptUtils.GetInt(context.variables, "y");
            string fromPixel = ColorUtils.ToHexString(imageHandle.texture2D.GetPixel(x, y)); // faster to bypass pixels caching
            return new Intrinsic.Result(fromPixel);
        };
        imageClass["pixel"] = f.GetFunc();
        f = Intrinsic.Create("");
        f.AddParam("self");
        f.AddParam("x", ValNumber.zero);
        f.AddParam("y", ValNumber.zero);
        f.AddParam("color");
        // Writes one pixel and calls Apply on every call, so each setPixel uploads the whole
        // texture.
        f.code = (context, partialResult) => {
            var self = context.GetVar("self") as ValMap;
            if (self == null) return Intrinsic.Result.Null;
            var handleWrapper = self["_handle"] as ValWrapper;
            if (handleWrapper == null || !(handleWrapper.content is ImageHandle imageHandle)) return Intrinsic.Result.Null;
            var x = MiniscriptUtils.GetInt(context.variables, "x");
            var y = MiniscriptUtils.GetInt(context.variables, "y");
            string toPixel = MiniscriptUtils.GetString(context.variables, "color", "#000000");
            Color32 converted = ColorUtils.ToColor32(toPixel);
            imageHandle.texture2D.SetPixel(x, y, converted);
            imageHandle.texture2D.Apply();
            // Updates the cached pixel array only for in-bounds coordinates, so that cache stays
            // consistent with the texture. The index is row-major from the bottom: with width 4,
            // x=1 and y=2 give index 9.
            if (imageHandle.pixels != null && x >= 0 && y >= 0 && x < imageHandle.texture2D.width && y < imageHandle.texture2D.height)
            {
                imageHandle.pixels[(y * imageHandle.texture2D.width + x)] = converted;
            }
            return Intrinsic.Result.Null;
        };
        imageClass["setPixel"] = f.GetFunc();
        f = Intrinsic.Create("");
        f.AddParam("left", ValNumber.zero);
        f.AddParam("bottom", ValNumber.zero);
        f.AddParam("width");
        f.AddParam("height");
        // Copies a rectangle, with width and height defaulting to the full image size.
        f.code = (context, partialResult) => {
            var self = context.GetVar("self") as ValMap;
            if (self == null) return Intrinsic.Result.Null;
            var handleWrapper = self["_handle"] as ValWrapper;
            if (handleWrapper == null || !(handleWrapper.content is ImageHandle imageHandle)) return Intrinsic.Result.Null;
            var left = MiniscriptUtils.GetInt(context.variables, "left");
            var bottom = MiniscriptUtils.GetInt(context.variables, "bottom");
            var width = MiniscriptUtils.GetInt(context.variables, "width", imageHandle.texture2D.width);
            var height = MiniscriptUtils.GetInt(context.variables, "height", imageHandle.texture2D.height);
            // A rectangle covering the whole image returns the same image map, not a copy.
            if (left <= 0 && bottom <= 0 && width >= imageHandle.texture2D.width && height >= imageHandle.texture2D.height)
                return new Intrinsic.Result(self);
            var section = TextureUtils.Subsection(imageHandle.texture2D, left, bottom, width, height);
            // When Subsection returns null, getImage returns null as well.
            if (section == null) return Intrinsic.Result.Null;
            section.filterMode = FilterMode.Point;
            return new Intrinsic.Result(TextureToImage(section), true);
        };
        imageClass["getImage"] = f.GetFunc();
        f = Intrinsic.Create("");
        f.AddParam("vertical", ValNumber.zero);
        // `vertical` defaults to false, so the default is a horizontal flip.
        f.code = (context, partialResult) => {
            var self = context.GetVar("self") as ValMap;
            if (self == null) return Intrinsic.Result.Null;
            var handleWrapper = self["_handle"] as ValWrapper;
            if (handleWrapper == null || !(handleWrapper.content is ImageHandle imageHandle)) return Intrinsic.Result.Null;
            var vertical = MiniscriptUtils.GetBool(context.variables, "vertical");
            if (vertical)
                TextureUtils.FlipVertical(imageHandle.texture2D);
            else
                TextureUtils.FlipHorizontal(imageHandle.texture2D);
            // The cached pixel array no longer matches the texture, so it is dropped.
            imageHandle.pixels = null;
            return Intrinsic.Result.Null;
        };
        imageClass["flip"] = f.GetFunc();
        f = Intrinsic.Create("");
        f.AddParam("degrees", new ValNumber(90));
        f.code = (context, partialResult) => {
            var self = context.GetVar("self") as ValMap;
            if (self == null) return Intrinsic.Result.Null;
            var handleWrapper = self["_handle"] as ValWrapper;
            if (handleWrapper == null || !(handleWrapper.content is ImageHandle imageHandle)) return Intrinsic.Result.Null;

            var texture = imageHandle.texture2D;
            // Degrees are rounded to an integer and brought into 0–359. For example, -90 becomes
            // -90 % 360 = -90, then 270, which rotates right. 45 gives an error string, and 0 or
            // 360 leave the texture unchanged.
            var rotation = Mathf.RoundToInt(MiniscriptUtils.GetFloat(context.variables, "degrees")); // ignoring fractional for now
            // stay within range of 0-360 representable as an integer
            rotation = rotation % 360;
            if (rotation < 0) rotation += 360;
            if (rotation % 90 != 0) return new Intrinsic.Result("ERROR: Image.rotate argument must be an even multiple of 90°");
            if (rotation == 90) TextureUtils.RotateLeft(texture);
            if (rotation == 180) TextureUtils.Rotate180(texture);
            if (rotation == 270) TextureUtils.RotateRight(texture);
            // The pixel cache is cleared even for a zero rotation.
            imageHandle.texture2D = texture;
            imageHandle.pixels = null;
            // Quarter turns swap the dimensions, so the map's width and height are rewritten.
            // Every SpriteDisplay is told about the new texture size.
            if (rotation == 90 || rotation == 270)
            {
                self["width"] = new ValNumber(texture.width);
                self["height"] = new ValNumber(texture.height);

                var sprites = FindObjectsOfType<SpriteDisplay>();
                foreach (var sprite in sprites)
                {
                    sprite.NoteTextureSizeChanged(texture);
                }
            }
            return Intrinsic.Result.Null;
        };
        imageClass["rotate"] = f.GetFunc();

        return imageClass;
    }
    /// <summary>
    /// Wraps a texture as an image map with the Image class as its `__isa`. Width and height come
    /// from the texture. A null texture gives null.
    /// </summary>
    public static ValMap TextureToImage(Texture2D tex, string optionalPath = null)
    {
        if (tex == null) return null;
        ImageHandle handle = new ImageHandle();
        handle.texture2D = tex;
        ValMap map = new ValMap();
        map.SetElem(ValString.magicIsA, ImageClass());
        map.assignOverride = DisallowAllAssignment;
        map.map[_handle] = new ValWrapper(handle);
        map.map[_width] = new ValNumber(tex.width);
        map.map[_height] = new ValNumber(tex.height);
        // Path and name are set only when a non-empty path is given, such as the URL of a
        // downloaded image.
        if (!String.IsNullOrEmpty(optionalPath))
        {
            map.map[_path] = new ValString(optionalPath);
            map.map[_name] = new ValString(FileUtils.GetFileName(optionalPath));
        }
        return map;
    }
}
