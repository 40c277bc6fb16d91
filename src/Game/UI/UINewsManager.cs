/*
 * Runs a main-menu news panel built from a news XML document. The panel has a rotating carousel of
 * articles, two fixed side articles and an optional popup package. Coroutine_Startup sets the
 * order of work: read the local cache file, download a fresh document when on a local-area network
 * and the cache is stale or in another language, load images, then build the pips and panels and
 * expand. ReadNewsXML parses both sources and stores the document in m_OurXMLDoc only when at
 * least one carousel article survives, and that field decides whether read IDs can be saved and
 * whether the panel expands. Update moves the carousel forward on unscaled time.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using TMPro;

namespace Game.UI
{
	public class UINewsManager : MonoBehaviour
	{
        /// <summary>
        /// Instance of the UINewsManager where it is instantiated
        /// </summary>
        public static UINewsManager Instance { get; private set; }
        /// <summary>
        /// The language code is inserted at {0}, so the code "fr" gives the base URL followed by
        /// "fr.xml".
        /// </summary>
        private string NewsWebURL_Format { get { return NewsBaseWebURL + "{0}.xml"; } }
        /// <summary>
        /// Second-format file tried first; the code "fr" gives the base URL followed by "fr_2.xml".
        /// </summary>
        private string NewsWebURLV2_Format { get { return NewsBaseWebURL + "{0}_2.xml"; } }
        private string NewsWebDev_Format { get { return NewsBaseWebURL + "dev.xml"; } }
        /// <summary>
        /// Image cache folder; Start creates it and Coroutine_DownloadImages keeps it down to its
        /// seven newest files.
        /// </summary>
        private string ImageCacheLocalPath { get { return FileUtility.CombinePath(Application.persistentDataPath, "Img"); } }

        #region Button Sprite Strings
        private const string ButtonSpriteActive = "sel_circle_selected";
        private const string ButtonSpriteInactive = "sel_circle";
        #endregion

        #region File Format Strings
        /// <summary>
        /// the local file name for the RSS that we save after downloading the first time.
        /// </summary>
        private const string LocalNewsCacheFileName = "NewsArchive.xml";
        /// <summary>
        /// The amount of time in HOURS before the news should refresh and get the internet version.
        /// </summary>
        private const int REFRESH_DURATION = 1;

        /// <summary>
        /// Element names shared by the parser and the writers. The "Root" name is only checked when
        /// loading downloaded bytes, while ReadNewsXML accepts whatever root element the document
        /// has.
        /// </summary>
        private const string XML_Root = "Root";
        private const string XML_NewsParent = "News";
        private const string XML_NewsNode = "Article";
        private const string XML_PackageParent = "Packages";
        private const string XML_PackageNode = "Package";
        private const string XML_AllowExpand = "AllowExpand";
        private const string XML_PackagesRead = "ReadPackageIDs";
        private const string XML_ArticlesRead = "ReadArticleIDs";
        private const string XML_LastInternetRefreshTime = "LastRefresh";
        private const string XML_Language = "Language";
        #endregion
        #region Links
        /// <summary>
        /// Base for both the news XML and image URLs, taken from the NEWS_BASE_URL environment
        /// variable when set; file names are appended directly, so it needs its trailing separator.
        /// </summary>
        private static readonly string NewsBaseWebURL = Environment.GetEnvironmentVariable("NEWS_BASE_URL") ?? "http://127.0.0.1:47880/news/";
        #endregion

        #region Links
        /// <summary>
        /// Opened by the three promo buttons when the chosen article is missing or has no Link.
        /// </summary>
        private const string DefaultNewsLink = "http://eternity.studio.example/news";
        #endregion
        public TweenAlpha NewsPanelAlpha;
		public TweenAlpha FramePanelAlpha;
		public TweenPosition AnimBigPanelMover;
		public TweenPosition MenuMover;
		public Texture2D DefaultTexture;
		public UITexture MainNewsTexture;
		public TextMeshPro MainNewsTitle;
		public TextMeshPro MainNewsDescription;
		public UITexture LeftNewsTexture;
		public UITexture RightNewsTexture;
		public TextMeshPro LeftNewsTitle;
		public TextMeshPro RightNewsTitle;
		public UIMultiSpriteImageButton CarouselPipPrefab;
		public Transform ArrowPivot;
		public UIMultiSpriteImageButton NewsButton;
		public UIMultiSpriteImageButton PromoMainButton;
		public UIMultiSpriteImageButton PromoLeftButton;
		public UIMultiSpriteImageButton PromoRightButton;
		public UIMultiSpriteImageButton ObsidianButton;
		public UIMultiSpriteImageButton YoutubeButton;
		public UIMultiSpriteImageButton TwitchButton;
		public UIMultiSpriteImageButton InstagramButton;
		public UIMultiSpriteImageButton FacebookButton;
		public UIMultiSpriteImageButton TwitterButton;

        /// <summary>
        /// Cap on carousel articles; ReadNewsXML keeps the first this many after sorting.
        /// </summary>
        public uint MaxArticleCount = 4;
		/// <summary>
		/// Seconds of unscaled time each article stays on screen before Update advances the
		/// carousel.
		/// </summary>
		public float CarouselSwitchTime = 10f;
		/// <summary>
		/// One pip per carousel article, rebuilt by RefreshNewsPips only when the article count
		/// changes.
		/// </summary>
		private UIMultiSpriteImageButton[] m_CarouselPips;
		private List<NewsModel> m_NewsModels = new List<NewsModel>();
		private List<PackageModel> m_PackageModels = new List<PackageModel>();
		/// <summary>
		/// IDs the player has already seen, persisted as comma-separated text in the cache document
		/// so they survive fresh downloads.
		/// </summary>
		private List<int> m_readArticleIDs = new List<int>();
		private List<int> m_readPackageIDs = new List<int>();
		/// <summary>
		/// Only the first character is used when writing, but the whole array is passed to Split
		/// when parsing.
		/// </summary>
		private char[] readArticleSeperator = new[] { ',' };
		/// <summary>
		/// Side articles come from StaticA and StaticB entries; popupPackage is the first unread
		/// package after sorting.
		/// </summary>
		private NewsModel leftNews;
		private NewsModel rightNews;
		private PackageModel popupPackage;
		/// <summary>
		/// Stays at DateTime.MinValue until a cached refresh time parses, so the first startup
		/// always counts as stale.
		/// </summary>
		private DateTime m_LastInternetRefreshTime;

		/// <summary>
		/// Set from the document's AllowExpand element; while false the expand option is neither
		/// read nor saved.
		/// </summary>
		private bool m_writeExpandSetting;

		/// <summary>
		/// True whenever AllowExpand is off, so the panel then expands on every startup that has a
		/// document; otherwise the saved player option decides.
		/// </summary>
		private bool m_expandOnStart
		{
			get { return !m_writeExpandSetting || GameState.Option.GetOption(GameOption.BoolOption.NEWS_EXPAND_ON_START); }
		}


		/// <summary>
		/// the last recommended X Document, we always like to fall back on this if possible
		/// </summary>
		private XDocument m_OurXMLDoc;

		/// <summary>
		/// Language code stored in the cache; a mismatch with the current language forces a
		/// download.
		/// </summary>
		private string m_LoadedLanguage;

		/// <summary>
		/// Starts true so the DisplayAnimation(false) call in Start passes the same-state guard and
		/// really collapses the panel.
		/// </summary>
		private bool m_open = true;
		/// <summary>
		/// Counts running startup coroutines; while it is nonzero, DisplayAnimation does not call
		/// StopAllCoroutines, which would cut a startup or its downloads short.
		/// </summary>
		private int m_startupRunning;
		private float m_carouselTimer;
		private int m_currentIndex;

		/// <summary>
		/// Returns null for an empty list and clamps an out-of-range index back to 0, writing that
		/// fix into m_currentIndex.
		/// </summary>
		private NewsModel SelectedNews
		{
			get
			{
				if(m_NewsModels.Count == 0)
					return null;

				if(m_currentIndex < 0 || m_currentIndex >= m_NewsModels.Count)
					m_currentIndex = 0;

				return m_NewsModels[m_currentIndex];
			}
		}
		private void Awake()
		{
			Instance = this;
		}

		/// <summary>
		/// Instance is cleared only if it still points here, so a newer manager's reference
		/// survives this one's destruction.
		/// </summary>
		private void OnDestroy()
		{
			if (Instance == this)
				Instance = null;

			UIEventListener.Get(NewsButton).onClick -= OnNewsButtonClicked;
			UIEventListener.Get(PromoMainButton).onClick -= OnPromoMainButtonClicked;
			UIEventListener.Get(PromoLeftButton).onClick -= OnPromoLeftButtonClicked;
			UIEventListener.Get(PromoRightButton).onClick -= OnPromoRightButtonClicked;
			UIEventListener.Get(ObsidianButton).onClick -= OnObsidianButtonClicked;
			UIEventListener.Get(YoutubeButton).onClick -= OnYoutubeButtonClicked;
			UIEventListener.Get(TwitchButton).onClick -= OnTwitchButtonClicked;
			UIEventListener.Get(InstagramButton).onClick -= OnInstagramButtonClicked;
			UIEventListener.Get(FacebookButton).onClick -= OnFacebookButtonClicked;
			UIEventListener.Get(TwitterButton).onClick -= OnTwitterButtonClicked;

			StringTableManager.OnLanguageChanged -= OnLanguageChanged;
			ComponentUtils.NullOutObjectReferences(this);
        }
        /// <summary>
        /// Collapses the panel before any content exists, then starts the first load; the image
        /// cache folder must exist before downloads write into it.
        /// </summary>
        private void Start()
		{
			if (!Directory.Exists(ImageCacheLocalPath))
				Directory.CreateDirectory(ImageCacheLocalPath);

			StringTableManager.OnLanguageChanged += OnLanguageChanged;

			UIEventListener.Get(NewsButton).onClick += OnNewsButtonClicked;
			UIEventListener.Get(ObsidianButton).onClick += OnObsidianButtonClicked;
			UIEventListener.Get(YoutubeButton).onClick += OnYoutubeButtonClicked;
			UIEventListener.Get(TwitchButton).onClick += OnTwitchButtonClicked;
			UIEventListener.Get(InstagramButton).onClick += OnInstagramButtonClicked;
			UIEventListener.Get(FacebookButton).onClick += OnFacebookButtonClicked;
			UIEventListener.Get(TwitterButton).onClick += OnTwitterButtonClicked;
			UIEventListener.Get(PromoMainButton).onClick += OnPromoMainButtonClicked;
			UIEventListener.Get(PromoLeftButton).onClick += OnPromoLeftButtonClicked;
			UIEventListener.Get(PromoRightButton).onClick += OnPromoRightButtonClicked;

			DisplayAnimation(false);
			RefreshNews();
		}

		/// <summary>
		/// When the timer runs out the index moves past the current one, and Select wraps it. With
		/// four articles, index 3 becomes 4 and Select resets it to 0. With no articles, Select
		/// returns before resetting the timer, so this branch runs every frame.
		/// </summary>
		private void Update()
		{
			m_carouselTimer -= Time.unscaledDeltaTime;
			if (m_carouselTimer <= 0)
			{
				m_currentIndex += 1;
				Select(m_currentIndex);
			}
		}

		/// <summary>
		/// Every call starts a separate startup coroutine, and m_startupRunning tracks how many
		/// overlap.
		/// </summary>
		public void RefreshNews()
		{
			StartCoroutine(Coroutine_Startup());
		}

		/// <summary>
		/// Showing fades the news panel in only while it is expanded; hiding sets both alphas to
		/// zero at once without tweening.
		/// </summary>
		public void Show(bool show)
		{
			if (show)
			{
				if(m_open)
					NewsPanelAlpha.Play(true);
				FramePanelAlpha.Play(true);
			}
			else
			{
				NewsPanelAlpha.alpha = 0;
				FramePanelAlpha.alpha = 0;
			}
		}

		/// <summary>
		/// A repeated state is ignored. The news panel fades in only when the main menu is active,
		/// and the arrow is turned 180 degrees while closed. The new state is saved to prefs only
		/// when the document allows writing it.
		/// </summary>
		private void DisplayAnimation(bool open)
		{
			if(m_open == open)
				return;

			m_open = open;

			if (m_startupRunning == 0)
				StopAllCoroutines();

            var uiMainMenuManager = Onyx.SingletonBehavior<UIMainMenuManager>.Instance;
            NewsPanelAlpha.Play(open && uiMainMenuManager && uiMainMenuManager.MenuActive);
			AnimBigPanelMover.Play(open);
			MenuMover.Play(open);
			ArrowPivot.localRotation = !open ? Quaternion.Euler(0, 0, 180) : Quaternion.identity;

			if (m_writeExpandSetting)
			{
				GameState.Option.SetOption(GameOption.BoolOption.NEWS_EXPAND_ON_START, open);
				GameState.Option.SaveToPrefs();
			}
		}

		/// <summary>
		/// Marks every carousel article as read on each toggle, whether opening or closing.
		/// </summary>
		private void OnNewsButtonClicked(GameObject go)
		{
            var open = !m_open;
            DisplayAnimation(open);
            MarkAllNewsArticlesAsReadAndSave();
		}

		/// <summary>
		/// The main promo follows the carousel article currently shown, and the side promos below
		/// follow leftNews and rightNews.
		/// </summary>
		private void OnPromoMainButtonClicked(GameObject go)
		{
			if(SelectedNews != null && SelectedNews.Link != null)
				SelectedNews.Link.Click();
			else
				Application.OpenURL(DefaultNewsLink);
		}

		private void OnPromoLeftButtonClicked(GameObject go)
		{
			if(leftNews != null && leftNews.Link != null)
				leftNews.Link.Click();
			else
				Application.OpenURL(DefaultNewsLink);
		}

		private void OnPromoRightButtonClicked(GameObject go)
		{
            if(rightNews != null && rightNews.Link != null)
                rightNews.Link.Click();
            else
                Application.OpenURL(DefaultNewsLink);
		}

        /// <summary>
        /// Each social button opens a fixed URL from the constants near the end of the class.
        /// </summary>
        private void OnObsidianButtonClicked(GameObject go)
        {
            Application.OpenURL(s_ObsidianURL);
        }

        private void OnYoutubeButtonClicked(GameObject go)
        {
            Application.OpenURL(s_YouTubeURL);
        }
        
        private void OnTwitchButtonClicked(GameObject go)
        {
            Application.OpenURL(s_TwitchURL);
        }

        private void OnInstagramButtonClicked(GameObject go)
        {
            Application.OpenURL(s_InstagramURL);
        }

        private void OnFacebookButtonClicked(GameObject go)
        {
            Application.OpenURL(s_FacebookURL);
        }

        private void OnTwitterButtonClicked(GameObject go)
        {
            Application.OpenURL(s_TwitterURL);
        }

		/// <summary>
		/// Rerunning startup downloads again because m_LoadedLanguage no longer matches the new
		/// language code.
		/// </summary>
		private void OnLanguageChanged(Language newLang) 
		{
			RefreshNews();
		}

		/// <summary>
		/// The cached file is read only while no document is loaded yet. The network read needs
		/// ReachableViaLocalAreaNetwork, so carrier data never triggers a download.
		/// </summary>
		IEnumerator Coroutine_Startup()
		{
			//we want to give control back to unity for a sec so the loading controller can hide
			//otherwise we will see some strange popup dewings on boot
			m_startupRunning++;
			yield return null;
			
			//null xml doc means that we did not load one local or remote.
			if (m_OurXMLDoc == null)
				yield return StartCoroutine(Coroutine_ReadCachedNewsFile());

			//we should always try to re-init the network file.  even if we 'read' it before it is possible that new stuff exists.
            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                //when our refresh time elapsed then retry the internet file.
                if ((DateTime.Now - m_LastInternetRefreshTime).TotalHours > REFRESH_DURATION ||
					m_LoadedLanguage != OEICommon.Localization.GetLanguageCode(StringTableManager.CurrentLanguage.EnumLanguage))
                    yield return StartCoroutine(Coroutine_ReadInternetNewsFileAndCache());
            }


			//download the images.
			if (m_NewsModels.Count > 0)
				yield return StartCoroutine(Coroutine_DownloadImages());

			// Shown after Coroutine_DownloadImages so the package image has already been
			// attempted.
			if (UIPackagePopup.Instance != null && popupPackage != null)
				UIPackagePopup.Instance.Show(popupPackage);

			//we need to turn off this alpha because it makes the title unclickable for the default state.
			AnimBigPanelMover.gameObject.SetActive(m_OurXMLDoc != null);
			// Pips are rebuilt before the static panels; RefreshNewsPips also selects article 0
			// and restarts the timer.
			RefreshNewsPips();
			SetupStaticNews();
			m_startupRunning--;
			//auto display the news when it had articles
			DisplayAnimation(m_expandOnStart && m_OurXMLDoc != null);
		}

		/// <summary>
		/// Gathers the carousel articles, side articles and popup package, then gives each one with
		/// an ImageName a texture. The image comes from the cache file when present, otherwise it
		/// is downloaded from the base URL and written to the cache.
		/// </summary>
		IEnumerator Coroutine_DownloadImages()
		{
			//CLear ou the local cache of images first
			var dirInfo = new DirectoryInfo(ImageCacheLocalPath);
			// Keeps the seven files with the newest write times; with ten cached files the three
			// oldest are deleted. Images downloaded in this run are not counted until the next
			// run.
			foreach (var file in dirInfo.GetFiles().OrderByDescending(x => x.LastWriteTime).Skip(7))
				file.Delete();

			var temp = new List<IModel>();
			for (int i = 0; i < m_NewsModels.Count; i++)
				temp.Add(m_NewsModels[i]);
			if (leftNews != null)
				temp.Add(leftNews);
			if (rightNews != null)
				temp.Add(rightNews);
			if (popupPackage != null)
				temp.Add(popupPackage);

			foreach (var news in temp)
			{
				if(string.IsNullOrEmpty(news.ImageName))
					continue;

				// Path.Combine returns the second path unchanged when it is rooted, and ".."
				// segments survive it, so the check below is what keeps names inside the cache
				// folder.
				string filePath = Path.Combine(ImageCacheLocalPath, news.ImageName);
				if (!IsInsideImageCache(filePath))
				{
					Debug.LogError("Invalid news image name '" + news.ImageName + "'.");
					continue;
				}

				// Small placeholder texture; LoadImage and LoadImageIntoTexture resize it to the
				// loaded image.
				var tex = new Texture2D(2, 2, TextureFormat.DXT1, false);
				if (File.Exists(filePath))
				{
					var img = File.ReadAllBytes(filePath);
					tex.LoadImage(img);
				}
				else
				{
					using (var www = new WWW(NewsBaseWebURL + news.ImageName))
					{
						yield return www;
						if (!string.IsNullOrEmpty(www.error))
						{
							Debug.LogError("Error loading news image '" + news.ImageName + "': " + www.error);
						}
						else
						{
							www.LoadImageIntoTexture(tex);
							File.WriteAllBytes(filePath, www.bytes);
						}
					}
				}

				news.Image = tex;
			}
		}

		/// <summary>
		/// Resolves both paths and adds exactly one separator to the base, so a sibling folder such
		/// as "Img2" does not pass a plain prefix match on "Img". A name like "../x.png" resolves
		/// outside the folder and is rejected.
		/// </summary>
		private bool IsInsideImageCache(string filePath)
		{
			string basePath = Path.GetFullPath(ImageCacheLocalPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return Path.GetFullPath(filePath).StartsWith(basePath, StringComparison.Ordinal);
		}

		/// <summary>
		/// Tries up to three URLs: the second format in the current language, then the first format
		/// in the current language, then the first format using DefaultLanguage.Name. It stops at
		/// the first success and gives up quietly after three errors.
		/// </summary>
		IEnumerator Coroutine_ReadInternetNewsFileAndCache()
		{
			// We want to try to load the news article in the users current language.
			var polledLanguage = OEICommon.Localization.GetLanguageCode(StringTableManager.CurrentLanguage.EnumLanguage);
			string webURL = string.Format(NewsWebURLV2_Format, polledLanguage);
			var wwwRequest = new WWW(webURL);
			yield return wwwRequest;

			// We have failed to load the news article in the user's current language.
			if(!string.IsNullOrEmpty(wwwRequest.error))
			{
				Debug.Log ("Unable to load news articles at url '" + webURL + "'. Falling back on v1 '" + StringTableManager.DefaultLanguage.Name + "'.");

				webURL = string.Format(NewsWebURL_Format, polledLanguage);
				wwwRequest.Dispose();
				wwwRequest = new WWW(webURL);
				yield return wwwRequest;

				if(!string.IsNullOrEmpty(wwwRequest.error))
				{
					// We have failed to load the news article in the user's current language.
					Debug.Log ("Unable to load news articles at url '" + webURL + "'. Falling back on default language'" + StringTableManager.DefaultLanguage.Name + "'.");

					polledLanguage = StringTableManager.DefaultLanguage.Name;
					webURL = string.Format(NewsWebURL_Format, polledLanguage);
					wwwRequest.Dispose();
					wwwRequest = new WWW(webURL);
					yield return wwwRequest;

					// We have failed to load a news article in any language found. Bail out.
					if(!string.IsNullOrEmpty(wwwRequest.error))
					{
						Debug.LogWarning("Unable to load default news articles at url: " + webURL);
						wwwRequest.Dispose();
						yield break;
					}
				}
			}

			// polledLanguage holds whichever language actually succeeded, so it is the one
			// recorded in the cache.
			LoadNewsFromBytes(wwwRequest.bytes, polledLanguage);

			wwwRequest.Dispose ();
		}

		/// <summary>
		/// Stamps the refresh time and writes the in-memory read IDs and language into the
		/// downloaded document, so read state carries over to new content. It then saves the cache
		/// file before parsing, so the file is saved even if parsing later fails.
		/// </summary>
		private void LoadNewsFromBytes(byte[] bytes, string polledLanguage = "en")
		{
			var stream = new MemoryStream(bytes);
			var xmlReader = XmlReader.Create(stream);

			// We need to do this local load and parsing because we need to know the language of them XML before reading it.
			var parsedDocument = XDocument.Load(xmlReader);
			if (parsedDocument == null)
				return;

			var root = parsedDocument.Element(XML_Root);
			if (root == null)
				return;

			//marking down the time we updated the news.
			var lastRefreshTime = root.Element(XML_LastInternetRefreshTime);
			if (lastRefreshTime != null)
				lastRefreshTime.Value = DateTime.Now.ToString();
			else
				root.Add(new XElement(XML_LastInternetRefreshTime, DateTime.Now.ToString()));

			var readArticles = root.Element(XML_ArticlesRead);
			if (readArticles != null)
				readArticles.Value = SerializeReadElements(m_readArticleIDs);
			else
				root.Add(new XElement(XML_ArticlesRead, SerializeReadElements(m_readArticleIDs)));
	
			var readPackages = root.Element(XML_PackagesRead);
			if (readPackages != null)
				readPackages.Value = SerializeReadElements(m_readPackageIDs);
			else
				root.Add(new XElement(XML_PackagesRead, SerializeReadElements(m_readPackageIDs)));

			var language = root.Element (XML_Language);
			if (language != null)
				language.Value = polledLanguage;
			else
				root.Add (new XElement (XML_Language, polledLanguage));
			
			parsedDocument.Save(FileUtility.CombinePath(Application.persistentDataPath, LocalNewsCacheFileName));
			ReadNewsXML(parsedDocument);
		}

		/// <summary>
		/// Does nothing when no cache file exists; load or parse errors are logged and leave the
		/// current state untouched.
		/// </summary>
		IEnumerator Coroutine_ReadCachedNewsFile()
		{
			string localCacheFilePath = FileUtility.CombinePath(Application.persistentDataPath, LocalNewsCacheFileName);
			if(File.Exists(localCacheFilePath) == false)
			{
				yield break;
			}
			try
			{
				XDocument xDoc = XDocument.Load(localCacheFilePath);
				ReadNewsXML(xDoc);
			}
			catch(Exception e)
			{
				Debug.LogError("Unable to read cached news XML. See the following exception.");
				Debug.LogException(e);
			}

			yield return null;
		}

		/// <summary>
		/// Exceptions thrown inside are caught and logged, and fields set before the throw keep
		/// their new values. StaticA and StaticB entries skip ShouldDisplay and the ID check, so
		/// the last of each type wins. For other articles the first one with a given ID is kept.
		/// </summary>
		void ReadNewsXML(XDocument xDoc)
		{
			try
			{
				if(xDoc == null)
					throw new Exception("The file: " + FileUtility.CombinePath(Application.persistentDataPath, LocalNewsCacheFileName) + " does not have a xDoc");

				var rootElement = xDoc.Root;
				if(rootElement == null)
					throw new Exception("The file: " + FileUtility.CombinePath(Application.persistentDataPath, LocalNewsCacheFileName) + " does not have a ROOT xml element");

				//Read the Last time we updated the news.
				var readRootElement = rootElement.Element(XML_LastInternetRefreshTime);
				if(readRootElement != null)
				{
					DateTime.TryParse(readRootElement.Value, out m_LastInternetRefreshTime);
				}

				//Read the Read Articles node
				readRootElement = rootElement.Element(XML_ArticlesRead);
				if(readRootElement != null)
					m_readArticleIDs = ParseReadIds(readRootElement.Value);

				//Read the Read Packages node
				readRootElement = rootElement.Element(XML_PackagesRead);
				if(readRootElement != null)
					m_readPackageIDs = ParseReadIds(readRootElement.Value);

				//Mark the language
				readRootElement = rootElement.Element(XML_Language);
				if(readRootElement != null)
					m_LoadedLanguage = readRootElement.Value;

				readRootElement = rootElement.Element(XML_AllowExpand);
				if(readRootElement != null)
				{
					var rawBool = false;
					bool.TryParse(readRootElement.Value, out rawBool);
					m_writeExpandSetting = rawBool;
				}

				//Grab the News node
				var newsParent = rootElement.Element(XML_NewsParent);
				if(newsParent == null)
					throw new Exception("The file: " + FileUtility.CombinePath(Application.persistentDataPath, LocalNewsCacheFileName) + " does not have xml element: " + XML_NewsParent);


				// leftNews and rightNews are not cleared here, so side articles from an earlier
				// document stay when the new one has none.
				m_NewsModels.Clear();
				m_PackageModels.Clear();
				//Read in Each article
				foreach(var article in newsParent.Elements(XML_NewsNode))
				{
					NewsModel newArticle = new NewsModel(article);
					if(newArticle.Type == NewsModel.NewsType.StaticA)
					{
						leftNews = newArticle;
						continue;
					}
					if(newArticle.Type == NewsModel.NewsType.StaticB)
					{
						rightNews = newArticle;
						continue;
					}
					
					if (m_NewsModels.Any(n => n.ID == newArticle.ID) == false &&
						newArticle.ShouldDisplay)
					{
						m_NewsModels.Add(newArticle);
					}
				}

                //Grab the packages node. Packages are optional.
				var packageParent = rootElement.Element(XML_PackageParent);
				if(packageParent != null)
				{
					//read in each package
					foreach (var package in packageParent.Elements(XML_PackageNode))
					{
						// Every package is registered with ProductConfiguration, including ones
						// that are duplicates or not displayed.
						PackageModel newPackage = new PackageModel(package);
						
						//Packages are optional.  We still need to parse them and gather the icon links.
						ProductConfiguration.AddAvailablePackage(newPackage);
						
						if (m_PackageModels.Any(p => p.ID == newPackage.ID) == false &&
							newPackage.ShouldDisplay)
							m_PackageModels.Add(newPackage);
						
					}
					//we might want a popup package so store the first package here
					m_PackageModels.Sort();
					{
						// Picks the first package in sorted order whose ID is not read.
						// popupPackage is reset only when a Packages element exists.
						var found = false;
						popupPackage = null;
						foreach (var package in m_PackageModels)
						{
							if (!found && m_readPackageIDs.Contains(package.ID) == false)
							{
								found = true;
								popupPackage = package;
							}
						}
					}
				}

				// Throwing here skips storing the document, so a file with no displayable article
				// leaves m_OurXMLDoc as it was.
				if (m_NewsModels.Count == 0)
					throw new Exception("The file: " + FileUtility.CombinePath(Application.persistentDataPath, LocalNewsCacheFileName) + " does not have xml element: " + XML_NewsNode);

				//sort our articles.
				m_NewsModels.Sort();

				// With six articles and a cap of four, RemoveRange(4, 2) drops the last two after
				// sorting.
				if (m_NewsModels.Count > MaxArticleCount)
					m_NewsModels.RemoveRange((int)MaxArticleCount, m_NewsModels.Count - (int)MaxArticleCount);

				m_OurXMLDoc = xDoc;
			}
			catch(Exception e)
			{
				Debug.LogException(e);
			}
		}

		public void MarkAllNewsArticlesAsReadAndSave()
		{
			MarkElementsAsReadAndSave(m_NewsModels, m_readArticleIDs, XML_ArticlesRead);
		}

		public void MarkAllPackagesAsReadAndSave()
		{
			MarkElementsAsReadAndSave(m_PackageModels, m_readPackageIDs, XML_PackagesRead);
		}
		/// <summary>
		/// Adds any missing IDs in memory. It saves only when a document is loaded, at least one ID
		/// is new, and the named element already exists; LoadNewsFromBytes always creates that
		/// element for downloaded documents.
		/// </summary>
		void MarkElementsAsReadAndSave<T>(List<T> models, List<int> readElementIds, string rootNode) where T : IModel
		{
			bool modelAdded = false;
			for(int i = 0; i < models.Count; i++)
			{
				if(readElementIds.Contains(models[i].ID) == false)
				{
					readElementIds.Add(models[i].ID);
					modelAdded = true;
				}
			}
			if(m_OurXMLDoc != null)
			{
				if(modelAdded)
				{
					var rootElement = m_OurXMLDoc.Root;
					if(rootElement != null)
					{
						var readArticles = rootElement.Element(rootNode);
						if(readArticles != null)
						{
							// serialize and store read
							readArticles.Value = SerializeReadElements(readElementIds);

							m_OurXMLDoc.Save(FileUtility.CombinePath(Application.persistentDataPath, LocalNewsCacheFileName));

						}
					}
				}
			}
		}
		/// <summary>
		/// Every ID is followed by the separator, so [3, 7] becomes "3,7," and an empty list
		/// becomes "".
		/// </summary>
		private string SerializeReadElements(List<int> readArticlesCollection)
		{
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < readArticlesCollection.Count; ++i)
			{
				builder.Append(readArticlesCollection[i].ToString());
				builder.Append(readArticleSeperator[0]);
			}
			return builder.ToString();
		}

		//returns the ids found in the separated list
		private List<int> ParseReadIds(string xmlValue)
		{
			List<int> resultList = new List<int>();
			string[] ids = xmlValue.Split(readArticleSeperator, System.StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < ids.Length; ++i)
			{
				int result;
				if (int.TryParse(ids[i], out result))
				{
					resultList.Add(result);
				}
			}
			return resultList;
		}
		
        private const string s_ObsidianURL = "http://www.studio.example/";
        private const string s_YouTubeURL = "https://www.youtube.com/user/ExampleStudio";
        private const string s_TwitchURL = "https://www.twitch.tv/examplestudio";
        private const string s_InstagramURL = "https://www.instagram.com/examplestudio/";
        private const string s_FacebookURL = "https://www.facebook.com/examplestudio";
        private const string s_TwitterURL = "https://twitter.com/examplestudio";

		/// <summary>
		/// Pips are clones of the prefab added under the prefab's parent, so the prefab stays as a
		/// template. Selection always restarts at the first article, even when the pips are kept.
		/// </summary>
		void RefreshNewsPips()
		{
			if (m_CarouselPips == null || m_CarouselPips.Length != m_NewsModels.Count)
			{
				if (m_CarouselPips != null)
				{
					foreach (var oldPip in m_CarouselPips)
						if (oldPip)
							Destroy(oldPip.gameObject);
				}
				m_CarouselPips = new UIMultiSpriteImageButton[m_NewsModels.Count];
				for (int i = 0; i < m_NewsModels.Count; i++)
				{
					var pip = NGUITools.AddChild(CarouselPipPrefab.transform.parent.gameObject, CarouselPipPrefab.gameObject);
					pip.SetActive(true);
					var comp = pip.GetComponent<UIMultiSpriteImageButton>();
					m_CarouselPips[i] = comp;
					UIEventListener.Get(comp).onClick += OnPipButtonClicked;
				}
			}

			Select(0);
		}

		/// <summary>
		/// Side panels are left untouched when there is no article for them, and fall back to
		/// DefaultTexture when there is no image.
		/// </summary>
		void SetupStaticNews()
		{
			if (leftNews != null)
			{
				LeftNewsTexture.mainTexture = leftNews.Image != null ? leftNews.Image : DefaultTexture;
				LeftNewsTitle.text = leftNews.Title;
			}

			if (rightNews != null)
			{
				RightNewsTexture.mainTexture = rightNews.Image != null ? rightNews.Image : DefaultTexture;
				RightNewsTitle.text = rightNews.Title;
			}
		}

		/// <summary>
		/// A click on the already-selected pip is ignored. An unmatched sender gives -1, which
		/// Select clamps to 0.
		/// </summary>
		void OnPipButtonClicked(GameObject sender)
		{
			var comp = sender.GetComponentInParent<UIMultiSpriteImageButton>();
			if (comp && comp.ToggleState) return;

			var index = m_CarouselPips.IndexOf(comp);
			Select(index);
		}

		/// <summary>
		/// The index is stored before the early returns, so it is kept even when nothing can be
		/// shown yet. After clamping, the main panel and pip toggles are updated and the timer
		/// restarts at CarouselSwitchTime.
		/// </summary>
		void Select(int index)
		{
			m_currentIndex = index;

			if (m_NewsModels == null || m_CarouselPips == null) 
				return;

			if(SelectedNews == null)
				return;

			if(m_currentIndex >= m_NewsModels.Count || m_currentIndex < 0)
				m_currentIndex = 0;

			MainNewsTexture.mainTexture = SelectedNews.Image != null ? SelectedNews.Image : DefaultTexture;

			MainNewsTitle.text = SelectedNews.Title;
			MainNewsDescription.text = SelectedNews.Desc;

			for (var i = 0; i < m_CarouselPips.Length; i++)
			{
				m_CarouselPips[i].SetToggleState(i == m_currentIndex);
			}

			m_carouselTimer = CarouselSwitchTime;
		}
	}
}
