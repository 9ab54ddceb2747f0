/*
 * Static helpers that start UnityWebRequest coroutines on the CoroutineManager singleton. They
 * cover GET as text, as a DownloadHandler or as a texture, a resumable download to a file, and
 * POST with either a raw JSON body or a single-field form. Most coroutines report downloadProgress
 * every frame until the request is done, then call failedAction with request.error or
 * succeedAction with the result. Every request uses the shared static timeout. Only the Post and
 * PostHandler entry points check reachability before starting; the GET entry points start their
 * coroutine regardless.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Easy.Framework
{
    public static class HttpMgr
    {
        /// <summary>
        /// 超时时间
        /// </summary>
        public static int timeout = 0;
        /// <summary>
        /// 授权认证
        /// </summary>
        public static string GetAuth(string str)
        {
            return Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(str));
        }
        
        /// <summary>
        /// get发送数据
        /// </summary>
        /// <param name="url"></param>
        /// <param name="succeedAction"></param>
        /// <param name="failedAction"></param>
        public static void Get(string url, Action<float> progressAction, Action<string> succeedAction, Action<string> failedAction)
        {
            // Returns at once. The result arrives later through the callbacks on the coroutine.
            MonoSingleton<CoroutineManager>.Instance.StartCoroutine(GetEx(url, progressAction, succeedAction, failedAction));
        }
        
        /// <summary>
        /// get发送数据(DownloadHandler)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="succeedAction"></param>
        /// <param name="failedAction"></param>
        public static void GetHandler(string url, Action<float> progressAction, Action<DownloadHandler> succeedAction, Action<string> failedAction)
        {
            // Same as the next overload, without reporting the total length.
            GetHandler(url, null, progressAction, succeedAction, failedAction);
        }
        
        /// <summary>
        /// get发送数据(DownloadHandler)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="succeedAction"></param>
        /// <param name="failedAction"></param>
        public static void GetHandler(string url, Action<long> totalLengthAction, Action<float> progressAction, Action<DownloadHandler> succeedAction, Action<string> failedAction)
        {
            // Issues a HEAD request and then a full GET; see the coroutine below.
            MonoSingleton<CoroutineManager>.Instance.StartCoroutine(GetEx(url, totalLengthAction, progressAction, succeedAction, failedAction));
        }

        /// <summary>
        /// get发送数据(文件)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="succeedAction"></param>
        /// <param name="failedAction"></param>
        public static void GetTexture(string url,Action<float> progressAction, Action<Texture> succeedAction, Action<string> failedAction)
        {
            // The texture is decoded by Unity's texture download handler.
            MonoSingleton<CoroutineManager>.Instance.StartCoroutine(GetTextureEx(url, progressAction, succeedAction, failedAction));
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="url"></param>
        /// <param name="addDic"></param>
        /// <param name="succeedAction"></param>
        /// <param name="failedAction"></param>
        public static void Post(string url, Action<float> progressAction, Action<string> succeedAction, Action<string> failedAction)
        {
            // Sends an empty method suffix, an empty field name and an empty value through the
            // form overload.
            Post(url, string.Empty, string.Empty, string.Empty, progressAction, succeedAction, failedAction);
        }

        /// <summary>
        /// 发送数据(键值对)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="addDic"></param>
        /// <param name="succeedAction"></param>
        /// <param name="failedAction"></param>
        public static void Post(string url, string field, string arg, Action<float> progressAction, Action<string> succeedAction, Action<string> failedAction)
        {
            // With an empty method, url is used as the full address.
            Post(url, string.Empty, field, arg, progressAction, succeedAction, failedAction);
        }
        
        /// <summary>
        /// 发送数据(纯文本)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="arg"></param>
        /// <param name="succeedAction"></param>
        /// <param name="failedAction"></param>
        public static void Post(string url, string arg, Action<string> succeedAction, Action<string> failedAction)
        {
            // Sends a raw body with no Authorization header, because auth is empty.
            Post(url, string.Empty, arg, succeedAction, failedAction);
        }
        public static void Post(string url, string auth, string arg, Action<string> succeedAction, Action<string> failedAction)
        {
            // failedAction is invoked directly here rather than with ?., so it must not be null
            // when the network is unreachable. The call happens synchronously, before Post
            // returns.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                //提示网络不可用
                failedAction("无网络连接");
            }
            else
            {
                MonoSingleton<CoroutineManager>.Instance.StartCoroutine(PostEx(url, auth, arg, succeedAction, failedAction));
            }
        }
        
        /// <summary>
        /// 发送数据(键值对)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="addDic"></param>
        /// <param name="succeedAction"></param>
        /// <param name="failedAction"></param>
        public static void Post(string url, string method, string field, string arg, Action<float> progressAction, Action<string> succeedAction, Action<string> failedAction)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                //提示网络不可用
                failedAction("无网络连接");
            }
            else
            {
                MonoSingleton<CoroutineManager>.Instance.StartCoroutine(PostEx(url, method, field, arg, progressAction, succeedAction, failedAction));
            }
        }


        /// <summary>
        /// 发送数据(键值对DownloadHandler)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="succeedAction"></param>
        /// <param name="failedAction"></param>
        public static void PostHandler(string url, Action<float> progressAction, Action<DownloadHandler> succeedAction, Action<string> failedAction)
        {
            // Sends an empty method, field and value, as the string Post does.
            PostHandler(url, string.Empty, string.Empty, string.Empty, progressAction, succeedAction, failedAction);
        }

        /// <summary>
        /// 发送数据(键值对DownloadHandler)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="succeedAction"></param>
        /// <param name="failedAction"></param>
        public static void PostHandler(string url,string field, string arg, Action<float> progressAction, Action<DownloadHandler> succeedAction, Action<string> failedAction)
        {
            // An empty method makes url the full address.
            PostHandler(url, string.Empty, field, arg, progressAction, succeedAction, failedAction);
        }

        /// <summary>
        /// 发送数据(键值对DownloadHandler)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="addDic"></param>
        /// <param name="succeedAction"></param>
        /// <param name="failedAction"></param>
        public static void PostHandler(string url, string method, string field, string arg, Action<float> progressAction, Action<DownloadHandler> succeedAction, Action<string> failedAction)
        {
            // Same checks as Post. The overload is picked by the DownloadHandler callback type.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                //提示网络不可用
                failedAction("无网络连接");
            }
            else
            {
                MonoSingleton<CoroutineManager>.Instance.StartCoroutine(PostEx(url, method, field, arg, progressAction, succeedAction, failedAction));
            }
        }

        #region Get

        /// <summary>
        /// get发送数据
        /// </summary>
        /// <param name="url"></param>
        /// <param name="succeedAction"></param>
        /// <param name="failedAction"></param>
        static System.Collections.IEnumerator GetEx(string url,Action<float> progressAction, Action<string> succeedAction, Action<string> failedAction)
        {
            // Polls each frame instead of yielding on the operation, so progressAction sees every
            // intermediate value.
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                request.timeout = timeout;
                request.SendWebRequest();
                while (!request.isDone)
                {
                    progressAction?.Invoke(request.downloadProgress);
                    yield return null;
                }

                // isHttpError covers 4xx and 5xx responses. isNetworkError covers transport
                // failures such as a timeout.
                if (request.isHttpError || request.isNetworkError)
                {
                    failedAction?.Invoke(request.error);
                }
                else
                {
                    succeedAction?.Invoke(request.downloadHandler.text);
                }
            }
        }
        
        /// <summary>
        /// get发送数据(DownloadHandler)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="succeedAction"></param>
        /// <param name="failedAction"></param>
        static System.Collections.IEnumerator GetEx(string url, Action<long> totalLengthAction, Action<float> progressAction, Action<DownloadHandler> succeedAction, Action<string> failedAction)
        {
            // The HEAD request's own error is not checked. A missing Content-Length reports 0, and
            // the full GET runs in every case.
            using (UnityWebRequest head = UnityWebRequest.Head(url))
            {
                head.timeout = timeout;
                yield return head.SendWebRequest();
                
                string totalLengthTag = head.GetResponseHeader("Content-Length");
                long totalLength = 0;
                if (totalLengthTag != null)
                    totalLength = long.Parse(totalLengthTag);
                totalLengthAction?.Invoke(totalLength);
            }
            
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                request.timeout = timeout;
                request.SendWebRequest();
                while (!request.isDone)
                {
                    progressAction?.Invoke(request.downloadProgress);

                    yield return null;
                }

                if (request.isHttpError || request.isNetworkError)
                {
                    failedAction?.Invoke(request.error);
                }
                else
                {
                    // The handler is disposed with the request when the using block ends after
                    // this call, so the callback should read from it before returning.
                    succeedAction?.Invoke(request.downloadHandler);
                }
            }
        }

        /// <summary>
        /// 下载数据流(文件)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="file"></param>
        /// <param name="totalLengthAction"></param>
        /// <param name="progressAction"></param>
        /// <param name="succeedAction"></param>
        /// <param name="failedAction"></param>
        /// <returns></returns>
        static System.Collections.IEnumerator GetEx(string url, string file, Action<long> totalLengthAction, Action<float> progressAction, Action succeedAction, Action<string> failedAction)
        {
            // Resumes a download into file. The bytes already in the file are taken as received,
            // and only the rest is requested with a Range header. For example, with 400 bytes on
            // disk and a total of 1000, the header is "bytes=400-1000". If the file already holds
            // at least totalLength bytes, no GET is made and succeedAction runs directly.
            long totalLength = 0;
            
            using (UnityWebRequest head = UnityWebRequest.Head(url))
            {
                head.timeout = timeout;
                yield return head.SendWebRequest();
                
                // A failed request or a missing length fails the download.
                if (head.isHttpError || head.isNetworkError || !long.TryParse(head.GetResponseHeader("Content-Length"), out totalLength))
                {
                    failedAction?.Invoke(head.error ?? "no Content-Length");
                    yield break;
                }
                totalLengthAction?.Invoke(totalLength);
            }
            
            // Append creates the file if it is missing and positions the stream at its end, which
            // is the resume offset.
            using (FileStream fs = new FileStream(file, FileMode.Append, FileAccess.Write))
            {
                long nowFileLength = fs.Length;
                if (nowFileLength < totalLength)
                {
                    fs.Seek(nowFileLength,SeekOrigin.Begin);
                    UnityWebRequest request = UnityWebRequest.Get(url);
                    request.timeout = timeout;
                    request.SetRequestHeader("Range", "bytes=" + nowFileLength + "-" +  totalLength);
                    request.SendWebRequest();
                    
                    // Counts how much of downloadHandler.data is already on disk. For example, 300
                    // bytes on the first frame writes 0..300; 700 on the next writes the 400 new
                    // bytes from offset 300.
                    long index = 0;
                    // The bytes that arrived with the last frame are written after isDone too.
                    bool isDone = false;
                    while (!isDone)
                    {
                        // isDone is sampled before data is read, so bytes that arrived in the same
                        // frame as completion are written before the loop stops.
                        isDone = request.isDone;
                        var data = request.downloadHandler.data;
                        if (data != null)
                        {
                            var length = data.Length - index;
                            fs.Write (data, (int)index, (int)length);
                            index += length;
                            nowFileLength += length;
                            // Progress is the fraction of the full file on disk, resumed bytes
                            // included, not the fraction of this request.
                            progressAction?.Invoke((float)nowFileLength / totalLength);
                        }
                        yield return null;
                    }

                    // The error is read before Dispose releases the request.
                    string error = request.isHttpError || request.isNetworkError ? request.error : null;
                    request.Dispose();
                    if (error != null)
                    {
                        failedAction?.Invoke(error);
                        yield break;
                    }
                }
            }
            succeedAction?.Invoke();
        }
        
        static System.Collections.IEnumerator GetTextureEx(string url, Action<float> progressAction, Action<Texture> succeedAction, Action<string> failedAction)
        {
            using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
            {
                request.timeout = timeout;
                request.SendWebRequest();
                while (!request.isDone)
                {
                    progressAction?.Invoke(request.downloadProgress);
                    yield return null;
                }

                if (request.isHttpError || request.isNetworkError)
                {
                    failedAction?.Invoke(request.error);
                }
                else
                {
                    // The handler is cast because GetTexture installs a DownloadHandlerTexture.
                    succeedAction?.Invoke(((DownloadHandlerTexture)request.downloadHandler).texture);
                }
            }
        }

        #endregion
        
        #region Post

        /// <summary>
        /// 发送数据(纯文本)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="arg"></param>
        /// <param name="succeedAction"></param>
        /// <param name="failedAction"></param>
        static System.Collections.IEnumerator PostEx(string url, string auth, string arg, Action<string> succeedAction, Action<string> failedAction)
        {
            // The body is encoded with the platform default encoding but labelled
            // application/json. The request is not polled, so no progress is reported.
            byte[] postBytes = System.Text.Encoding.Default.GetBytes(arg);

            UnityWebRequest request = new UnityWebRequest(url, "POST");
            request.uploadHandler = new UploadHandlerRaw(postBytes);
            request.downloadHandler = new DownloadHandlerBuffer();
            // Chunked transfer is off, so the upload is sent as one sized body.
            request.chunkedTransfer = false;
            request.timeout = timeout;
            request.SetRequestHeader("Content-Type", "application/json");
            // A null auth would also differ from string.Empty and be sent as a header. The public
            // overloads pass string.Empty when no auth is given.
            if (auth != string.Empty)
            {
                request.SetRequestHeader("Authorization", auth);
            }
            yield return request.SendWebRequest();

            if (request.isHttpError || request.isNetworkError)
            {
                failedAction?.Invoke(request.error);
            }
            else
            {
                succeedAction?.Invoke(request.downloadHandler.text);
            }
            // Disposed by hand after the callbacks, because this request is not wrapped in using.
            request.Dispose();
        }
        
        /// <summary>
        /// 发送数据(键值对)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="addDic"></param>
        /// <param name="succeedAction"></param>
        /// <param name="failedAction"></param>
        static System.Collections.IEnumerator PostEx(string url,string method, string field, string arg,
            Action<float> progressAction, Action<string> succeedAction, Action<string> failedAction)
        {
            // The form carries exactly one field.
            WWWForm form = new WWWForm();
            form.AddField(field, arg);
            
            using (UnityWebRequest request = UnityWebRequest.Post(url + method, form))
            {
                request.chunkedTransfer = false;
                request.timeout = timeout;
                request.SendWebRequest();
                while (!request.isDone)
                {
                    progressAction?.Invoke(request.downloadProgress);
                    yield return null;
                }

                if (request.isHttpError || request.isNetworkError)
                {
                    failedAction?.Invoke(request.error);
                }
                else
                {
                    succeedAction?.Invoke(request.downloadHandler.text);
                }
            }
        }

        /// <summary>
        /// 发送数据(键值对DownloadHandler)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="addDic"></param>
        /// <param name="succeedAction"></param>
        /// <param name="failedAction"></param>
        static System.Collections.IEnumerator PostEx(string url, string method, string field, string arg,
            Action<float> progressAction, Action<DownloadHandler> succeedAction, Action<string> failedAction)
        {
            // Same as the text form post, but hands over the handler. It is disposed when the
            // using block ends, so the callback must read it before returning.
            WWWForm form = new WWWForm();
            form.AddField(field, arg);
            
            using (UnityWebRequest request = UnityWebRequest.Post(url + method, form))
            {
                request.chunkedTransfer = false;
                request.timeout = timeout;
                request.SendWebRequest();
                while (!request.isDone)
                {
                    progressAction?.Invoke(request.downloadProgress);
                    yield return null;
                }

                if (request.isHttpError || request.isNetworkError)
                {
                    failedAction?.Invoke(request.error);
                }
                else
                {
                    succeedAction?.Invoke(request.downloadHandler);
                }
            }
        }

        #endregion
    }

}
