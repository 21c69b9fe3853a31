// Stand-in for the Unity engine's web requests (UnityEngine.Networking) as used to load an audio clip
// from a file:// URL: the request reads the file the URL names; a missing or unreadable file fails.
using System;
using System.IO;

namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN,
        WAV,
        OGGVORBIS,
        MPEG
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError
        }

        private readonly string _url;
        internal AudioClip audioClip;

        internal UnityWebRequest(string url)
        {
            _url = url;
        }

        public Result result { get; private set; }

        public string error { get; private set; }

        /// <summary>
        /// The request finishes at once, reading the whole file before returning, unlike Unity,
        /// where SendWebRequest runs asynchronously.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            try
            {
                var path = new Uri(_url).LocalPath;
                File.ReadAllBytes(path);
                audioClip = AudioClip.Create(Path.GetFileNameWithoutExtension(path));
                result = Result.Success;
            }
            catch (Exception e)
            {
                error = e.Message;
                result = Result.ConnectionError;
            }
            operation.Complete();
            return operation;
        }

        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new(uri);
    }

    public static class DownloadHandlerAudioClip
    {
        public static AudioClip GetContent(UnityWebRequest www) => www.audioClip;
    }
}
