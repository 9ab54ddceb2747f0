/*
 * Runs the startup resource update as a state machine that a coroutine polls once per frame. Each
 * Start* state is swapped for its working state, and the step begins; callbacks from HttpMgr or
 * ZipHelper then set the next Start* state. The first launch copies the packaged zip and unzips it
 * into the DLC folder. Later steps fetch the server's version file, download each needed resource
 * zip with an MD5 check, unzip them, and reach Complete. Network, parse and checksum failures all
 * return to StartCheckAppVersion. A reachability event handler reissues a stalled version check or
 * download once the connection comes back.
 */
using System;
using UnityEngine;
using Random = System.Random;
using UnityEngine.Networking;
using System.Collections;
using System.IO;

namespace Easy.Framework
{
    public class VersionManager : Singleton<VersionManager>
    {
        public enum EVersionState
        {
            None,
            StartCheckUnzipState,
            CheckUnzipState,
            StartCheckAppVersion,
            CheckAppVersion,
            StartCopyRes,
            CopyRes,
            StartUnzipBuildRes,
            UnzipBuildRes,
            StartDownloadRes,
            DownloadRes,
            StartUnzipDownloadRes,
            UnzipDownloadRes,
            Complete,
            Error,
        }

        /// <summary>
        /// Static, so the callback stored by the last StartCheckVersion call is the one
        /// EndCheckVersion invokes.
        /// </summary>
        public static Action onCompleteAction;
        private const string VERSION_NAME = "Version.json";
        /// <summary>
        /// 2,097,152, passed as the size argument to both ZipHelper.UnzipTo calls.
        /// </summary>
        private const int UNZIP_SIZE = 2 * 1024 * 1024;
        int appVersion = 1;
        int codeVersion;
        int resVersion;
        /// <summary>
        /// Handle from StartCoroutineEx; EndCheckVersion needs it to stop the polling loop.
        /// </summary>
        int coroutineID;
        /// <summary>
        /// Records whether an outage has been seen, so OnInternetStateRefresh resets a stalled step
        /// only once per reconnect.
        /// </summary>
        private bool isNetError = true;
        /// <summary>
        /// Set by a parsed server version; UnzipDownloadRes stores its res_version once all
        /// unzipping has finished.
        /// </summary>
        private BuildVersionInfo serverVersionInfo;

        public void StartCheckVersion(Action completeAction)
        {
            Log.Info("SERVER_URL: ", AppConfig.Info.server_url);
            onCompleteAction = completeAction;
            // This subscription is removed again only in EndCheckVersion.
            Singleton<EventBus>.Instance.AddEventHandler<NetworkReachability>("OnInternetStateRefresh", OnInternetStateRefresh);
            Singleton<EventBus>.Instance.BroadCastEvent("OnVersionRefresh", "版本号：" + GetAppVersion());
            isNetError = Application.internetReachability == NetworkReachability.NotReachable;

            FileHelper.CreateDirectory(ResPathHelper.ResDownloadPath, false);

            // Must come last: the loop reads the state from the next frame on, and the earlier
            // setup has to be in place by then.
            coroutineID = MonoSingleton<CoroutineManager>.Instance.StartCoroutineEx(OnUpdate());
        }

        private void OnInternetStateRefresh(NetworkReachability networkReachability)
        {
            if (networkReachability == NetworkReachability.NotReachable)
            {
                Singleton<TipsManager>.Instance.ShowTips("网络无响应");
                isNetError = true;
            }
            else
            {
                // Only CheckAppVersion and DownloadRes wait on network requests, so only those are
                // pushed back to their Start states to be reissued next frame. Resetting
                // DownloadRes also rebuilds the download list and restarts at index 0.
                if (isNetError)
                {
                    isNetError = false;
                    Log.Print("OnInternetStateRefresh - " + eVersionState);
                    switch (eVersionState)
                    {
                        case EVersionState.CheckAppVersion:
                            eVersionState = EVersionState.StartCheckAppVersion;
                            break;
                        case EVersionState.DownloadRes:
                            eVersionState = EVersionState.StartDownloadRes;
                            break;
                    }
                }
            }
        }

        EVersionState eVersionState = EVersionState.None;

        IEnumerator OnUpdate()
        {
            Log.Print("---------------- 开始版本检测!");
            // Working states, None and Error have no case below, so the loop just yields while a
            // request or unzip is in flight.
            eVersionState = EVersionState.StartCheckUnzipState;
            while (true)
            {
                switch (eVersionState)
                {
                    case EVersionState.StartCheckUnzipState:
                        // The working state is set before the step runs, so a callback that sets
                        // the next state during the call is not overwritten. It also keeps the
                        // step from starting again next frame.
                        eVersionState = EVersionState.CheckUnzipState;
                        CheckUnzipState();
                        break;
                    case EVersionState.StartCopyRes:
                        eVersionState = EVersionState.CopyRes;
                        AndroidCopy();
                        break;
                    case EVersionState.StartUnzipBuildRes:
                        eVersionState = EVersionState.UnzipBuildRes;
                        UnZipBuildRes();
                        break;
                    case EVersionState.StartCheckAppVersion:
                        eVersionState = EVersionState.CheckAppVersion;
                        CheckAppVersion();
                        break;
                    case EVersionState.StartDownloadRes:
                        eVersionState = EVersionState.DownloadRes;
                        downloadIndex = 0;
                        //获取需要下载的文件列表
                        downloadResArr = VersionConfig.localVersionInfo.GetNeedDownloadResArray();
                        DownloadRes();
                        break;
                    case EVersionState.StartUnzipDownloadRes:
                        eVersionState = EVersionState.UnzipDownloadRes;
                        unzipIndex = 0;
                        //获取需要解压的文件列表
                        unzipResArr = VersionConfig.localVersionInfo.GetNeedUnzipResArray();
                        UnzipDownloadRes();
                        break;
                    case EVersionState.Complete:
                        // EndCheckVersion stops this coroutine through coroutineID.
                        EndCheckVersion();
                        break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// 检查解压状态
        /// </summary>
        void CheckUnzipState()
        {
            Singleton<EventBus>.Instance.BroadCastEvent("OnVersionDesRefresh", "加载配置文件...");

            // Once the packaged resources have been unzipped, later launches go straight to the
            // server check.
            if (VersionConfig.IsUnzipBuildRes())
            {
                eVersionState = EVersionState.StartCheckAppVersion;
            }
            else
            {
                eVersionState = EVersionState.StartCopyRes;
            }
        }

        void AndroidCopy()
        {
            // The whole packaged zip is fetched into memory and then written to ResZipCopyPath,
            // replacing any earlier copy, so UnZipBuildRes can read it from a file.
            HttpMgr.GetHandler(ResPathHelper.ResFilePath, (progress) =>
             {

             }, (downloadHandler) =>
             {
                 if (File.Exists(ResPathHelper.ResZipCopyPath))
                 {
                     File.Delete(ResPathHelper.ResZipCopyPath);
                 }
                 FileStream fs = File.Create(ResPathHelper.ResZipCopyPath);
                 fs.Write(downloadHandler.data, 0, downloadHandler.data.Length);
                 fs.Flush();
                 fs.Close();
                 Log.Print("---------------- 复制压缩包完成!");
                 eVersionState = EVersionState.StartUnzipBuildRes;
             }, (error) =>
             {
                 Log.Print("---------------- 复制失败!");
                 // The copy is tried again from the next frame.
                 eVersionState = EVersionState.StartCopyRes;
             });
        }

        /// <summary>
        /// 更新版本,包内所有资源文件
        /// </summary>
        void UnZipBuildRes()
        {
            Log.Print("---------------- 开始解压文件!");
            Singleton<EventBus>.Instance.BroadCastEvent("OnVersionDesRefresh", "首次启动，解压文件中...");
            //解压包内所有资源文件
            string fromPath = ResPathHelper.ResZipCopyPath;

            FileHelper.CreateDirectory(ResPathHelper.DLCPath, true);

            ZipHelper.UnzipTo(fromPath, ResPathHelper.DLCPath, UNZIP_SIZE,
                (progress) =>
                {
                    UpdateProgress(progress);
                },
                () =>
                {
                    // The state is saved first so the next launch skips the copy; the temporary
                    // zip copy is then deleted.
                    VersionConfig.SaveUnzipBuildResState();
                    Log.Print("---------------- 解压完成!");
                    if (File.Exists(ResPathHelper.ResZipCopyPath))
                    {
                        File.Delete(ResPathHelper.ResZipCopyPath);
                    }
                    eVersionState = EVersionState.StartCheckAppVersion;
                });
        }

        void CheckAppVersion()
        {
            // With version updates turned off, no request is made and the check ends at once.
            if (!AppConfig.Info.open_version_update)
            {
                eVersionState = EVersionState.Complete;
                return;
            }
            Singleton<EventBus>.Instance.BroadCastEvent("OnVersionDesRefresh", "检查版本更新...");
            UpdateProgress(0);
            // The URL is server_url, then "/", then the platform name, joined with Version.json.
            string www = FileHelper.Combine(AppConfig.Info.server_url + "/" + PlatformHelper.PlatformName, VERSION_NAME);
            Log.Print($"---------------- 获取服务器版本! www: {www}");
            HttpMgr.GetHandler(www, (progress) =>
            {
                UpdateProgress(progress);
            }, (downloadHandler) =>
            {
                Log.Print("---------------- Server version: " + downloadHandler.text);

                // Only a null result counts as a parse failure here; it retries the request on the
                // next frame.
                serverVersionInfo = JsonUtility.FromJson<BuildVersionInfo>(downloadHandler.text);
                if (serverVersionInfo != null)
                {
                    bool isAppUpdate = false;//App是否更新

                    var localVersionInfo = VersionConfig.localVersionInfo;

                    // A client update is needed when the server app_version is higher, or equal
                    // with a higher code_version. Local 1.2 against server 1.3 needs one; a local
                    // app_version above the server's does not, and goes on to the res check.
                    if (localVersionInfo.app_version < serverVersionInfo.app_version)
                    {
                        isAppUpdate = true;
                    }
                    else if (localVersionInfo.app_version == serverVersionInfo.app_version)
                    {
                        //代码版本号不一样，表明服务器更新了版本
                        if (localVersionInfo.code_version < serverVersionInfo.code_version)
                        {
                            isAppUpdate = true;
                        }
                    }

                    if (isAppUpdate)
                    {
                        //更新客户端
                        Log.Print("---------------- 游戏版本号不一致，请更新客户端!");
                        // The state is left at CheckAppVersion, so the loop idles on this status
                        // text and the complete callback is never invoked.
                        Singleton<EventBus>.Instance.BroadCastEvent("OnVersionDesRefresh", "请前往应用商店下载最新版本！");
                    }
                    else
                    {
                        // Resource updates depend only on res_version. Each server entry is added
                        // as not yet downloaded or unzipped and saved before downloading starts.
                        if (localVersionInfo.res_version < serverVersionInfo.res_version)
                        {
                            //检测到更新内容
                            if (serverVersionInfo.resVersionInfos != null)
                            {
                                foreach (var info in serverVersionInfo.resVersionInfos)
                                {
                                    VersionConfig.localVersionInfo.AddResVersion(info.name, info.md5, false, false); //不解压更新
                                }
                                VersionConfig.SaveLocalVersionConfig();
                            }
                            Log.Print("---------------- Update versioncofig! data: " + UnityEngine.JsonUtility.ToJson(VersionConfig.localVersionInfo));
                            // This is reached even when resVersionInfos is null, so the download
                            // list then comes from whatever entries the local config already
                            // holds.
                            eVersionState = EVersionState.StartDownloadRes;
                        }
                        else
                        {
                            //更新完毕，没有检测到更新
                            eVersionState = EVersionState.Complete;
                        }
                    }
                }
                else
                {
                    Log.Print("---------------- 解析文件出错!");
                    eVersionState = EVersionState.StartCheckAppVersion;
                }
            }, (error) =>
            {
                Log.Print("---------------- 获取服务器版本 失败!");
                Singleton<TipsManager>.Instance.ShowTips("网络无连接");
                eVersionState = EVersionState.StartCheckAppVersion;
            });
        }

        /// <summary>
        /// Position in downloadResArr. DownloadRes advances it one file at a time, and each
        /// completion calls DownloadRes again.
        /// </summary>
        int downloadIndex;
        LocalResVersionInfo[] downloadResArr;

        void DownloadRes()
        {
            // An empty list skips both the status broadcast and the request.
            if (downloadResArr.Length < 1)
            {
                eVersionState = EVersionState.StartUnzipDownloadRes;
                return;
            }

            Log.Print("---------------- 开始下载资源!");
            Singleton<EventBus>.Instance.BroadCastEvent("OnVersionDesRefresh", "正在下载资源");
            UpdateProgress(0);

            if (downloadIndex < downloadResArr.Length)
            {
                var resInfo = downloadResArr[downloadIndex];
                // The URL is server_url, then "/", then the platform name and "/Res", joined with
                // the entry name plus ".zip".
                string www = FileHelper.Combine(AppConfig.Info.server_url + "/" + PlatformHelper.PlatformName + "/Res", resInfo.name + ".zip");

                Log.Print("---------------- 资源URL:" + www);

                float totalMb = 0;
                HttpMgr.GetHandler(www, (totalLength) =>
                {
                    // The first callback receives the total length in bytes, converted here to
                    // megabytes for the status text.
                    totalMb = totalLength / 1024f / 1024f;
                }, (progress) =>
                {
                    UpdateProgress(progress);

                    if (totalMb > 0f)
                    {
                        // Both figures are floored to two decimals. With a total of 12.3456 MB at
                        // progress 0.5, the text shows 6.17M of 12.34M.
                        var downMb = Mathf.Floor(totalMb * progress * 100f) / 100f;
                        var totalMbF2 = Mathf.Floor(totalMb * 100f) / 100f;
                        Singleton<EventBus>.Instance.BroadCastEvent("OnVersionDesRefresh", String.Format("正在下载资源（{0}/{1}）（{2}M/{3}M）", downloadIndex + 1, downloadResArr.Length, downMb, totalMbF2));
                    }
                }, (downloadHandler) =>
                {
                    var resPath = FileHelper.Combine(ResPathHelper.ResDownloadPath, resInfo.name + ".zip");

                    // Any old zip is removed before the checksum test, so a mismatch leaves no
                    // file at this path.
                    if (File.Exists(resPath))
                    {
                        File.Delete(resPath);
                    }

                    Log.Info("DownloadRes Complete! server md5:", resInfo.md5, "  download md5:", MD5Helper.ByteToMD5(downloadHandler.data));

                    // On a mismatch the whole server check runs again, and the download list
                    // restarts from index 0.
                    if (resInfo.md5 != MD5Helper.ByteToMD5(downloadHandler.data))
                    {
                        Log.Info("---------------- MD5校验不通过！");
                        eVersionState = EVersionState.StartCheckAppVersion;
                        return;
                    }

                    FileStream fs = File.Create(resPath);
                    fs.Write(downloadHandler.data, 0, downloadHandler.data.Length);
                    fs.Flush();
                    fs.Close();

                    // The entry is marked downloaded and saved before the next file starts.
                    VersionConfig.localVersionInfo.UpdateResVersion(resInfo.name, true, false);
                    VersionConfig.SaveLocalVersionConfig();

                    downloadIndex++;
                    DownloadRes();

                }, (error) =>
                {
                    Log.Print("---------------- 下载资源失败!");
                    eVersionState = EVersionState.StartCheckAppVersion;
                });
            }
            else
            {
                eVersionState = EVersionState.StartUnzipDownloadRes;
            }
        }

        int unzipIndex;
        LocalResVersionInfo[] unzipResArr;
        void UnzipDownloadRes()
        {
            // When no zips need unpacking, the downloaded res version is saved anyway and the
            // check completes.
            if (unzipResArr.Length < 1)
            {
                // Nothing to unpack: the server res version is stored all the same.
                if (serverVersionInfo != null)
                {
                    VersionConfig.SaveResVersion(serverVersionInfo.res_version);
                }
                eVersionState = EVersionState.Complete;
                return;
            }

            Log.Print("---------------- 开始解压更新文件!");
            Singleton<EventBus>.Instance.BroadCastEvent("OnVersionDesRefresh", "正在解压资源中...");
            UpdateProgress(0);

            if (unzipIndex < unzipResArr.Length)
            {
                var resInfo = unzipResArr[unzipIndex];
                var fromPath = FileHelper.Combine(ResPathHelper.ResDownloadPath, resInfo.name + ".zip");

                // No failure callback is passed, so only progress and completion drive this step.
                ZipHelper.UnzipTo(fromPath, ResPathHelper.DLCPath, UNZIP_SIZE,
                (progress) =>
                {
                    UpdateProgress(progress);
                    Singleton<EventBus>.Instance.BroadCastEvent("OnVersionDesRefresh", String.Format("正在解压资源（{0}/{1}）", unzipIndex + 1, unzipResArr.Length));
                },
                () =>
                {
                    // The entry is marked unzipped and saved before the zip is deleted and the
                    // next entry is processed.
                    VersionConfig.localVersionInfo.UpdateResVersion(resInfo.name, true, true);
                    VersionConfig.SaveLocalVersionConfig();
                    if (File.Exists(fromPath))
                    {
                        File.Delete(fromPath);
                    }
                    unzipIndex++;
                    UnzipDownloadRes();
                });
            }
            else
            {
                Log.Print("---------------- 完成解压更新文件!");
                if (serverVersionInfo != null)
                {
                    // Saving the server res_version only after every zip is unpacked lets
                    // GetAppVersion report the new version.
                    VersionConfig.SaveResVersion(serverVersionInfo.res_version);
                }
                eVersionState = EVersionState.Complete;
            }
        }

        void EndCheckVersion()
        {
            Log.Print("---------------- 更新完毕!");
            // The reachability handler is unsubscribed first, so a late network event cannot move
            // the state after completion.
            Singleton<EventBus>.Instance.RemoveEventHandler<NetworkReachability>("OnInternetStateRefresh", OnInternetStateRefresh);
            MonoSingleton<CoroutineManager>.Instance.StopCoroutineEx(coroutineID);

            if (onCompleteAction != null) onCompleteAction();//检测更新成功
        }

        void UpdateProgress(float progress)
        {
            Singleton<EventBus>.Instance.BroadCastEvent("OnVersionProgressRefresh", progress);
        }

        public string GetAppVersion()
        {
            // These locals hide the fields of the same names; the fields are not read here.
            int appVersion = VersionConfig.buildVersionInfo.app_version;
            int codeVersion = VersionConfig.buildVersionInfo.code_version;
            // The res part is the larger of the packaged and local res versions. Packaged 1.0.3
            // with local res 5 gives "1.0.5".
            int resVersion = VersionConfig.buildVersionInfo.res_version > VersionConfig.localVersionInfo.res_version ? VersionConfig.buildVersionInfo.res_version : VersionConfig.localVersionInfo.res_version;

            return string.Format("{0}.{1}.{2}", appVersion, codeVersion, resVersion);
        }
    }
}
