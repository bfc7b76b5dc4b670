// Stand-in for the engine's textures, sprites, UI widgets, audio and WWW downloads. Images are decoded
// and encoded by ImageSharp; the audio device only logs what it plays at the end of the frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine {
    public class Texture2D : Object {
        private Image<Rgba32> image;

        public Texture2D(int width, int height) {
            image = new Image<Rgba32>(width, height);
        }

        public int width => image.Width;
        public int height => image.Height;

        public bool LoadImage(byte[] data) {
            try {
                image = SixLabors.ImageSharp.Image.Load<Rgba32>(data);
                return true;
            } catch (Exception) {
                return false;
            }
        }

        public byte[] EncodeToPNG() {
            var stream = new MemoryStream();
            image.SaveAsPng(stream);
            return stream.ToArray();
        }

        public byte[] EncodeToJPG() {
            var stream = new MemoryStream();
            image.SaveAsJpeg(stream);
            return stream.ToArray();
        }
    }

    public class Sprite : Object {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    /// <summary>Reads file:// and http(s):// URLs in the background; a coroutine waits on it.</summary>
    public class WWW : CustomYieldInstruction, IDisposable {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task<byte[]> download;

        public WWW(string url) {
            download = url.StartsWith("file://") ? File.ReadAllBytesAsync(url.Substring("file://".Length)) : client.GetByteArrayAsync(url);
        }

        public override bool keepWaiting => !download.IsCompleted;
        public string error => download.IsFaulted ? download.Exception.InnerException.Message : null;
        public byte[] bytes => download.IsCompletedSuccessfully ? download.Result : null;

        public Texture2D texture {
            get {
                var texture = new Texture2D(2, 2);
                return bytes != null && texture.LoadImage(bytes) ? texture : null;
            }
        }

        /// <summary>Nothing native is held here; the download's memory goes with the object.</summary>
        public void Dispose() {
        }
    }

    public class AudioClip : Object {
    }

    public class AudioSource : Behaviour {
        private static readonly List<AudioSource> playing = new List<AudioSource>();

        /// <summary>Raised at the end of the frame for each source played in it, as the device would mix it.</summary>
        public static event Action<AudioSource> Played;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool isPlaying => playing.Contains(this);

        internal static void ReportPlayed() {
            foreach (var source in playing)
                Played?.Invoke(source);
            playing.Clear();
        }

        public void Play() {
            playing.Add(this);
        }
    }
}

namespace UnityEngine.UI {
    public class Image : Behaviour {
        public Sprite sprite { get; set; }
    }

    public class Text : Behaviour {
        public string text { get; set; }
    }
}
