using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace MimeZa
{
    public class NorneNexUI : MonoBehaviour
    {

        public bool IsPlaying = false;
        public VideoPlayer videoPlayer;

        private RenderTexture renderTexture;

        public GameObject AdsObj;
        public RawImage rawImage;
        public Text NameText;
        public Text PlayText;

        private string goUrl;

        private void Awake()
        {
            renderTexture = new RenderTexture(0, 0, 24);
            videoPlayer.prepareCompleted += OnVideoComplete;

            AdsObj.SetActive(false);

            if(Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)
            {
                PlayText.text = "Play";
            }
            else
            {
                PlayText.text = "Play";
            }
        }

        public void Reset()
        {
            IsPlaying = false;
        }

        private void OnDestroy()
        {
            Destroy(renderTexture);
        }

        public void Show(string path, string name, string gameUrl)
        {

            Debug.Log("nornenex show");

            gameObject.SetActive(true);

            IsPlaying = true;

            if (renderTexture.IsCreated())
            {
                ReleaseTexture();
            }

            videoPlayer.url = path;
            videoPlayer.Prepare();

            NameText.text = name;
            goUrl = gameUrl;
        }

        public void StopVideo()
        {
            rawImage.enabled = false;
            videoPlayer.Stop();
        }

        private void ReleaseTexture()
        {
            renderTexture.Release();
            renderTexture.DiscardContents();
        }

        private void OnVideoComplete(VideoPlayer source)
        {
            int width = source.texture.width;
            int height = source.texture.height;

            if (!renderTexture.IsCreated())
            {
                renderTexture.width = width;
                renderTexture.height = height;
            }

            renderTexture.Create();
            videoPlayer.targetTexture = renderTexture;

            rawImage.texture = renderTexture;
            rawImage.enabled = true;

            ReleaseTexture();
            videoPlayer.Play();
            AdsObj.SetActive(true);
        }

        public void GoGameBtnClick()
        {
            gameObject.SetActive(false);
            Singleton<NorneNexManager>.Instance.AdsClick(goUrl);

#if !UNITY_EDITOR
            SDKManager.Instance.GoAdsGame(goUrl);
#endif
        }

    }
}
