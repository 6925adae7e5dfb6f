/*
 * Holds the player's settings (gameplay toggles, audio volumes, look sensitivity, field of view,
 * screen mode and graphics quality) and moves them between an ES2 options file, hardware-detected
 * defaults and Unity's runtime settings. PreLoadOptions seeds language and video fields from
 * detected GPU memory, fill rate and the monitor's resolution list. LoadOptions overwrites fields
 * from the file using the same keys SaveOptions writes. PostLoadOptions pushes the result into
 * QualitySettings, Screen, the language manager and audio. GetAvailableResolutions works on two
 * static lists shared by every caller, and TMCSaveLoadGuaranteeComponent is a separate component
 * holding a save/load guarantee type and an ID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class TMCOptions
{
    public enum GraphicsPixelQuality
    {
        Low = 0,
        Medium = 1,
        High = 2
    }

    public enum GraphicsTextureQuality
    {
        Low = 0,
        Medium = 1,
        High = 2
    }

    public enum ShadowQualityLevel
    {
        Low = 0,
        Medium = 1,
        High = 2
    }

    /// <summary>
    /// Stored in the options file as m_TextureSize; LoadOptions turns a loaded VeryLow into Low,
    /// and RefreshGraphicsSettings has cases only for Low and Normal.
    /// </summary>
    public enum TextureSize
    {
        VeryLow = 0,
        Low = 1,
        Normal = 2,
    }
	public enum ShaderQualityLevel
	{
		Low = 0,
		Normal = 1
	}
	public const float kDefaultFOVSliderValue = 0.33333334f;

	public SupportedLanguage m_language;
	public bool m_narrativeSubtitles;
	public bool m_gamepadLookInvert;
	public bool m_mouseLookInvert;
	public bool m_colorBlindMode;
	public bool m_windowedMode;
	public bool m_vSynch;

	public bool m_tutorials = true;
	public bool m_notifications = true;
	public bool m_reticleText = true;
    public bool m_creaturePopup = true;
    public float m_creaturePopupDelay = 1.0f;
	public bool m_inputHelp = true;

	public float m_soundFXVolume = 1f;
	public float m_ambientVolume = 1f;
	public float m_VOVolume = 1f;
	public float m_musicVolume = 1f;
	public float m_masterVolume = 1f;
	public float m_gamepadLookSensitivity = 0.5f;
    public float m_gamepadLookSensitivityMindspace = 0.25f;
	public float m_mouseLookSensitivity = 0.5f;
    public float m_mouseLookSensitivityMindspace = 0.25f;
	public float m_verticalFOV = TMCOptions.kDefaultFOVSliderValue;
	public float m_lightingQuality = 1f;

	/// <summary>
	/// The default 800x450 pairs are 16:9; SetDefaultVideoOptions overwrites the full-screen pair
	/// whenever its chosen list is non-empty, but the windowed pair only when that list has at
	/// least two entries.
	/// </summary>
	public bool m_sixteenNineAspectRatio = true;
	public int m_screenWidthFull = 800;
	public int m_screenHeightFull = 450;
	public int m_screenWidthWindowed = 800;
	public int m_screenHeightWindowed = 450;

	/// <summary>
	/// These are 16:10 and 16:9 as width divided by height; GetAvailableResolutions puts each
	/// screen mode into one of these two buckets using a 0.01 tolerance and drops every other
	/// shape, such as 1280x1024 (1.25).
	/// </summary>
	private const float kWideAspectRatio = 1.600f;
	private const float kPreferredSixteenNineAspectRatio = 1.7777778f;
	public bool m_anisotropicFiltering = true;
	public ShadowQualityLevel m_shadowQuality = ShadowQualityLevel.Medium;
	public float m_shadowDistance = 1f;
	public TextureSize m_TextureSize = TextureSize.Normal;
	public ShaderQualityLevel m_shaderQuality = ShaderQualityLevel.Normal;

	public TMCOptions()
	{
	}

	public static RangedFloat s_gameplayFOVRange = new RangedFloat(50f, 80f);
	public static RangedFloat s_creaturePopupDelayRange = new RangedFloat(0f, 1.0f);
	
	public static RangedFloat s_volumeDisplayRange = new RangedFloat(0f, 100f);
	public static RangedFloat s_sensitivityDisplayRange = new RangedFloat(0f, 100f);
	public static RangedFloat s_lightingQualityDisplayRange = new RangedFloat(0f, 100f);
	/// <summary>
	/// RefreshGraphicsSettings maps m_shadowDistance through this 1 to 50 range before assigning
	/// QualitySettings.shadowDistance.
	/// </summary>
	public static RangedFloat s_shadowDistanceRange = new RangedFloat(1f, 50f);

    /// <summary>
    /// Writes every option under a key string equal to its field name, then appends the input
    /// mappings. LoadOptions looks each value up by the same string, so a key renamed here must
    /// also be renamed there, and a new option needs a matching read.
    /// </summary>
    public void SaveOptions(ES2Writer activeWriter)
	{
        activeWriter.Write(m_tutorials, "m_tutorials");
		
        activeWriter.Write(m_notifications, "m_notifications");
		
        activeWriter.Write(m_reticleText, "m_reticleText");
		
        activeWriter.Write(m_creaturePopup, "m_creaturePopup");
		
        activeWriter.Write(m_creaturePopupDelay, "m_creaturePopupDelay");
		
        activeWriter.Write(m_inputHelp, "m_inputHelp");



        activeWriter.Write(m_language,               "m_language");
        activeWriter.Write(m_narrativeSubtitles,     "m_narrativeSubtitles");

        activeWriter.Write(m_soundFXVolume,          "m_soundFXVolume");
        activeWriter.Write(m_ambientVolume,          "m_ambientVolume");
        activeWriter.Write(m_VOVolume,               "m_VOVolume");
        activeWriter.Write(m_musicVolume,            "m_musicVolume");
        activeWriter.Write(m_masterVolume,           "m_masterVolume");
        activeWriter.Write(m_gamepadLookSensitivity, "m_gamepadLookSensitivity");
        activeWriter.Write(m_gamepadLookSensitivityMindspace, "m_gamepadLookSensitivityMindspace");
        activeWriter.Write(m_gamepadLookInvert,      "m_gamepadLookInvert");
        activeWriter.Write(m_mouseLookSensitivity,   "m_mouseLookSensitivity");
        activeWriter.Write(m_mouseLookSensitivityMindspace, "m_mouseLookSensitivityMindspace");
        activeWriter.Write(m_mouseLookInvert,        "m_mouseLookInvert");
		
        activeWriter.Write(m_verticalFOV, 			 "m_verticalFOV");
		
        activeWriter.Write(m_lightingQuality,		 "m_lightingQuality");
        activeWriter.Write(m_colorBlindMode,         "m_colorBlindMode");



        // Screen Resolution
        activeWriter.Write(m_windowedMode,           "m_windowedMode");



        activeWriter.Write(m_screenWidthFull,		 "m_screenWidthFull");
        activeWriter.Write(m_screenHeightFull,		 "m_screenHeightFull");
        activeWriter.Write(m_screenWidthWindowed,    "m_screenWidthWindowed");
        activeWriter.Write(m_screenHeightWindowed,   "m_screenHeightWindowed");
        activeWriter.Write(m_sixteenNineAspectRatio, "m_sixteenNineAspectRatio");
		
		// Options
		activeWriter.Write(m_anisotropicFiltering,	 "m_anisotropicFiltering");
		// The three enum options are written as their enum types and are read back in LoadOptions
		// with Read of those same types.
		activeWriter.Write(m_shadowQuality, 		 "m_shadowQuality");
		activeWriter.Write(m_shadowDistance,		 "m_shadowDistance");
		activeWriter.Write(m_TextureSize,		     "m_TextureSize");
		activeWriter.Write(m_vSynch,		     	 "m_vSynch");
		activeWriter.Write(m_shaderQuality,		 	 "m_shaderQuality");

        // Input Mappings
        TMCInputManager.SaveInputMappings(activeWriter);
	}

	/// <summary>
	/// These back the out lists of GetAvailableResolutions: each call clears and refills the same
	/// instances, so a list obtained earlier changes under its holder on the next call and must be
	/// copied if it has to be kept.
	/// </summary>
	private static List<Resolution> s_sixteenTenResolutions = new List<Resolution>();
	private static List<Resolution> s_sixteenNineResolutions = new List<Resolution>();
    /// <summary>
    /// Sorts Screen.resolutions into 16:9 and 16:10 lists, keeps at most the last eight of each,
    /// and fills an empty list with five built-in sizes. isSixteenNineAspectNative reports which
    /// list holds the single largest-area mode. On a tie, the first mode seen wins because the
    /// comparison is strict, and the flag stays true when neither list matched anything.
    /// </summary>
    public static void GetAvailableResolutions(bool forWindowed, out List<Resolution> sixteenTenResolutions, out List<Resolution> sixteenNineResolutions, out bool isSixteenNineAspectNative)
    {
		s_sixteenTenResolutions.Clear();
		s_sixteenNineResolutions.Clear();

		sixteenTenResolutions = s_sixteenTenResolutions;
		sixteenNineResolutions = s_sixteenNineResolutions;

        isSixteenNineAspectNative = true;
        int bestAreaForAspectRatio = 0;
        int currentArea;

		Resolution[] allResolutions = Screen.resolutions;
		int allResolutionsCount = allResolutions.Length;

        // it's ordered from smallest to largest
        if (allResolutionsCount > 0)
        {
            Resolution currRes;
            float currAspect;
            int maxWidth = allResolutions[allResolutionsCount - 1].width;
			for (int i = 0; i < allResolutionsCount; ++i)
            {
                currRes = allResolutions[i];

                // With forWindowed set, every mode as wide as the last entry is skipped, so
                // windowed choices never include the widest width; if the last entry is 1920 wide,
                // both 1920x1080 and 1920x1200 are left out.
                if (forWindowed && currRes.width >= maxWidth)
                {
                    continue;
                }

                currentArea = currRes.width * currRes.height;
                currAspect = (float)currRes.width / (float)currRes.height;

                if (Extensions.AlmostEquals(currAspect, kPreferredSixteenNineAspectRatio, 0.01f))
                {
                    sixteenNineResolutions.Add(currRes);

					// Area decides the native aspect: given 1920x1080 (2,073,600) and 1680x1050
					// (1,764,000), the 16:9 mode has the larger area and the flag ends true.
					if (currentArea > bestAreaForAspectRatio)
					{
						bestAreaForAspectRatio = currentArea;
						isSixteenNineAspectNative = true;
					}
                }
                else if (Extensions.AlmostEquals(currAspect, kWideAspectRatio, 0.01f))
                {
                    sixteenTenResolutions.Add(currRes);

					if (currentArea > bestAreaForAspectRatio)
					{
						bestAreaForAspectRatio = currentArea;
						isSixteenNineAspectNative = false;
					}
                }
            }
        }

        // As per project brief, only list 8 resolutions at most in each sublist
        int maxAllowedPerAspectRatio = 8;
        // RemoveRange from index 0 drops the front of the list; with 11 matches, the first 3 are
        // removed and the last 8 stay.
        if (sixteenNineResolutions.Count > maxAllowedPerAspectRatio)
        {
            sixteenNineResolutions.RemoveRange(0, sixteenNineResolutions.Count - maxAllowedPerAspectRatio);
        }
        else if (sixteenNineResolutions.Count == 0)
        {
            Resolution defaultResolutionSixteenNine;

            defaultResolutionSixteenNine = new Resolution();
            defaultResolutionSixteenNine.width = 800;
            defaultResolutionSixteenNine.height = 450;
            sixteenNineResolutions.Add(defaultResolutionSixteenNine);
			
            defaultResolutionSixteenNine = new Resolution();
            defaultResolutionSixteenNine.width = 1024;
            defaultResolutionSixteenNine.height = 576;
            sixteenNineResolutions.Add(defaultResolutionSixteenNine);
			
            defaultResolutionSixteenNine = new Resolution();
            defaultResolutionSixteenNine.width = 1152;
            defaultResolutionSixteenNine.height = 648;
            sixteenNineResolutions.Add(defaultResolutionSixteenNine);
			
            defaultResolutionSixteenNine = new Resolution();
            defaultResolutionSixteenNine.width = 1280;
            defaultResolutionSixteenNine.height = 720;
            sixteenNineResolutions.Add(defaultResolutionSixteenNine);
			
            defaultResolutionSixteenNine = new Resolution();
            defaultResolutionSixteenNine.width = 1440;
            defaultResolutionSixteenNine.height = 810;
            sixteenNineResolutions.Add(defaultResolutionSixteenNine);
        }

        if (sixteenTenResolutions.Count > maxAllowedPerAspectRatio)
        {
            sixteenTenResolutions.RemoveRange(0, sixteenTenResolutions.Count - maxAllowedPerAspectRatio);
        }
        else if (sixteenTenResolutions.Count == 0)
        {
            Resolution defaultResolutionSixteenTen;

            defaultResolutionSixteenTen = new Resolution();
            defaultResolutionSixteenTen.width = 800;
            defaultResolutionSixteenTen.height = 500;
            sixteenTenResolutions.Add(defaultResolutionSixteenTen);
			
            defaultResolutionSixteenTen = new Resolution();
            defaultResolutionSixteenTen.width = 1024;
            defaultResolutionSixteenTen.height = 640;
            sixteenTenResolutions.Add(defaultResolutionSixteenTen);
			
            defaultResolutionSixteenTen = new Resolution();
            defaultResolutionSixteenTen.width = 1152;
            defaultResolutionSixteenTen.height = 720;
            sixteenTenResolutions.Add(defaultResolutionSixteenTen);
			
            defaultResolutionSixteenTen = new Resolution();
            defaultResolutionSixteenTen.width = 1280;
            defaultResolutionSixteenTen.height = 800;
            sixteenTenResolutions.Add(defaultResolutionSixteenTen);
			
            defaultResolutionSixteenTen = new Resolution();
            defaultResolutionSixteenTen.width = 1440;
            defaultResolutionSixteenTen.height = 900;
            sixteenTenResolutions.Add(defaultResolutionSixteenTen);
        }
    }

	/// <summary>
	/// Buckets SystemInfo.graphicsMemorySize in megabytes: under 512 is Low, over 2000 is High, and
	/// 512 through 2000 inclusive is Medium, so 1024 gives Medium.
	/// </summary>
	public static GraphicsTextureQuality DetectGraphicsTextureQuality()
	{
        int graphicsMemoryMB = SystemInfo.graphicsMemorySize;

        if (graphicsMemoryMB < 512)					 { return GraphicsTextureQuality.Low;    }
        else if (graphicsMemoryMB > 2000)			 { return GraphicsTextureQuality.High;   }

        return GraphicsTextureQuality.Medium;
    }

	/// <summary>
	/// Buckets SystemInfo.graphicsPixelFillrate in megapixels per second: under 9000 is Low, over
	/// 20000 is High, and anything else is Medium.
	/// </summary>
	public static GraphicsPixelQuality DetectGraphicsPixelQuality()
	{
        int pixelFillrateMPixelsPerSecond = SystemInfo.graphicsPixelFillrate;
        if (pixelFillrateMPixelsPerSecond == -1)
        {
            // this usually means 'urecognized'. Let's try to guess from memory size
            int graphicsMemoryMB = SystemInfo.graphicsMemorySize;
            // The guessed fill rates fall on either side of the Low threshold: 4000 gives Low and
            // 12000 gives Medium, so this fallback never yields High.
            pixelFillrateMPixelsPerSecond = (graphicsMemoryMB < 1024) ? 4000 : 12000;
        }

        if (pixelFillrateMPixelsPerSecond < 9000)		   { return GraphicsPixelQuality.Low;    }
        else if (pixelFillrateMPixelsPerSecond > 20000)    { return GraphicsPixelQuality.High;   }

        return GraphicsPixelQuality.Medium;
	}

    /// <summary>
    /// Starts from the high-end values and lowers them by tier; texture quality decides only
    /// textureSize, and pixel quality decides the rest. High in either input, or any unlisted
    /// value, leaves the starting values in place. Besides the out values, it writes
    /// QualitySettings.lodBias directly: 1 for High and 0.85 for Low or Medium.
    /// </summary>
    public static void ExtrapolateDefaultSettings(GraphicsTextureQuality graphicsTextureQuality, GraphicsPixelQuality graphicsPixelQuality, 
	                                              out ShaderQualityLevel shaderQuality, out TextureSize textureSize, out float lightingQuality, 
	                                              out bool anisotropicFiltering, out ShadowQualityLevel shadowQuality, out float shadowDistance, out bool vSynch)
	{
		shaderQuality = ShaderQualityLevel.Normal;
		textureSize = TextureSize.Normal;
		lightingQuality = 1f;
		anisotropicFiltering = true;
		shadowQuality = ShadowQualityLevel.High;
		QualitySettings.lodBias = 1f;
		shadowDistance = 1f;
		vSynch = true;

        switch (graphicsTextureQuality)
		{
		case GraphicsTextureQuality.Low:
			textureSize = TextureSize.Low;
		    break;

		case GraphicsTextureQuality.Medium:
			textureSize = TextureSize.Normal;
			break;

        case GraphicsTextureQuality.High:
        default:
			break;
        }
	
		switch (graphicsPixelQuality)
		{
		case GraphicsPixelQuality.Low:
			shaderQuality = ShaderQualityLevel.Low;
			lightingQuality = 0f;
			anisotropicFiltering = false;
			shadowQuality = ShadowQualityLevel.Low;
			shadowDistance = 0.2f;
			QualitySettings.lodBias = 0.85f;
			vSynch = false;
			break;
			
		case GraphicsPixelQuality.Medium:
			shaderQuality = ShaderQualityLevel.Normal;
			textureSize = TextureSize.Normal;
			lightingQuality = 1f;
			anisotropicFiltering = true;
			shadowQuality = ShadowQualityLevel.Medium;
			QualitySettings.lodBias = 0.85f;
			shadowDistance = 1f;
			vSynch = false;
			break;
			
		case GraphicsPixelQuality.High:
		default:
			break;
		}
	}

	/// <summary>
	/// Fills the video fields from the two detected tiers and the full-screen resolution lists, and
	/// switches windowed mode off. Full screen gets the last entry of the native list and windowed
	/// gets the entry before it; a 16:9 list ending with 1600x900 and 1920x1080 gives 1920x1080
	/// full screen and 1600x900 windowed.
	/// </summary>
	private void SetDefaultVideoOptions(GraphicsTextureQuality graphicsTextureQuality, GraphicsPixelQuality graphicsPixelQuality)
	{
		ExtrapolateDefaultSettings(graphicsTextureQuality, graphicsPixelQuality, out m_shaderQuality, out m_TextureSize, out m_lightingQuality, out m_anisotropicFiltering, out m_shadowQuality, out m_shadowDistance, out m_vSynch);

        m_windowedMode = false;

        List<Resolution> sixteenTenResolutions, sixteenNineResolutions;
        // The last out parameter writes the native-aspect flag straight into
        // m_sixteenNineAspectRatio, which then chooses the list in the branch below.
        GetAvailableResolutions(false, out sixteenTenResolutions, out sixteenNineResolutions, out m_sixteenNineAspectRatio);

        if (sixteenNineResolutions.Count > 0 && m_sixteenNineAspectRatio)
        {
            int idx = sixteenNineResolutions.Count - 1;

            Resolution res = sixteenNineResolutions[idx];
            m_screenWidthFull = res.width;
            m_screenHeightFull = res.height;

            if (idx > 0)
            {
                idx--;
                res = sixteenNineResolutions[idx];
                m_screenWidthWindowed = res.width;
                m_screenHeightWindowed = res.height;
            }
        }
        else if (sixteenTenResolutions.Count > 0)
        {
            int idx = sixteenTenResolutions.Count - 1;

            Resolution res = sixteenTenResolutions[idx];
            m_screenWidthFull = res.width;
            m_screenHeightFull = res.height;

            if (idx > 0)
            {
                idx--;
                res = sixteenTenResolutions[idx];
                m_screenWidthWindowed = res.width;
                m_screenHeightWindowed = res.height;
            }
        }
    }

    /// <summary>
    /// Seeds the language and video fields from detection. LoadOptions returns early for files
    /// older than the supported version, so when this runs first, those files leave the seeded
    /// values in place.
    /// </summary>
    public void PreLoadOptions()
    {
        m_language = UtilityMethods.DetectDefaultLanguage();

        SetDefaultVideoOptions(DetectGraphicsTextureQuality(), DetectGraphicsPixelQuality());
    }

    /// <summary>
    /// Reads each value by the key SaveOptions wrote for it. Fields read through
    /// UtilityMethods.SafeRead are passed by ref, so they go in holding their current value from
    /// the initializers or PreLoadOptions.
    /// </summary>
    public void LoadOptions(ES2Reader activeReader)
	{
        // kOldestSupportedOptionsFileVersion was the first version lacking options data!
	    if (SaveLoadManager.s_loadedOptionsFileVersion < SaveLoadManager.kOldestSupportedOptionsFileVersion) { return; }

        m_tutorials                        = activeReader.Read<bool>("m_tutorials");
		UtilityMethods.SafeRead(ref m_notifications, activeReader, "m_notifications");
        m_reticleText                      = activeReader.Read<bool>("m_reticleText");
        m_creaturePopup                    = activeReader.Read<bool>("m_creaturePopup");
        m_creaturePopupDelay        	   = activeReader.Read<float>("m_creaturePopupDelay");



        m_inputHelp                        = activeReader.Read<bool>("m_inputHelp");



        m_language                         = activeReader.Read<SupportedLanguage>("m_language");
        UtilityMethods.SafeRead(ref m_narrativeSubtitles, activeReader, "m_narrativeSubtitles");

        m_soundFXVolume                    = activeReader.Read<float>("m_soundFXVolume");
        m_ambientVolume                    = activeReader.Read<float>("m_ambientVolume");
        m_VOVolume                         = activeReader.Read<float>("m_VOVolume");
        UtilityMethods.SafeRead(ref m_musicVolume, activeReader, "m_musicVolume");
        m_masterVolume                     = activeReader.Read<float>("m_masterVolume");
        m_gamepadLookSensitivity           = activeReader.Read<float>("m_gamepadLookSensitivity");
        UtilityMethods.SafeRead(ref m_gamepadLookSensitivityMindspace, activeReader, "m_gamepadLookSensitivityMindspace");
        m_gamepadLookInvert                = activeReader.Read<bool>("m_gamepadLookInvert");
        m_mouseLookSensitivity             = activeReader.Read<float>("m_mouseLookSensitivity");
        UtilityMethods.SafeRead(ref m_mouseLookSensitivityMindspace, activeReader, "m_mouseLookSensitivityMindspace");
        m_mouseLookInvert                  = activeReader.Read<bool>("m_mouseLookInvert");
        UtilityMethods.SafeRead(ref m_verticalFOV, activeReader, "m_verticalFOV");
        m_lightingQuality      			   = activeReader.Read<float>("m_lightingQuality");
        m_colorBlindMode                   = activeReader.Read<bool>("m_colorBlindMode");



        // Screen Resolution
        m_windowedMode                     = activeReader.Read<bool>("m_windowedMode");
        UtilityMethods.SafeRead(ref m_sixteenNineAspectRatio, activeReader, "m_sixteenNineAspectRatio");



        UtilityMethods.SafeRead(ref m_screenWidthFull, activeReader, "m_screenWidthFull");
        UtilityMethods.SafeRead(ref m_screenHeightFull, activeReader, "m_screenHeightFull");
        UtilityMethods.SafeRead(ref m_screenWidthWindowed, activeReader, "m_screenWidthWindowed");
        UtilityMethods.SafeRead(ref m_screenHeightWindowed, activeReader, "m_screenHeightWindowed");
		
		// Options
		m_anisotropicFiltering			   = activeReader.Read<bool>("m_anisotropicFiltering");
		m_shadowQuality				   	   = activeReader.Read<ShadowQualityLevel>("m_shadowQuality");
		m_shadowDistance			   	   = activeReader.Read<float>("m_shadowDistance");
		m_TextureSize				       = activeReader.Read<TextureSize>("m_TextureSize");
        // RefreshGraphicsSettings has no VeryLow case, so keeping it would leave
        // masterTextureLimit unchanged; mapping it to Low applies the half-resolution texture
        // limit instead.
        if (m_TextureSize == TextureSize.VeryLow)
            m_TextureSize = TextureSize.Low;

		m_vSynch				       	   = activeReader.Read<bool>("m_vSynch");
		m_shaderQuality				       = activeReader.Read<ShaderQualityLevel>("m_shaderQuality");

        // Input Mappings
        TMCInputManager.LoadInputMappings(activeReader);
	}

    /// <summary>
    /// Fetches the GlobalManagers instance once and hands it to each refresh, starting with
    /// graphics and screen mode.
    /// </summary>
    public void PostLoadOptions()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();

        RefreshGraphicsSettings(gm);
        RefreshLanguage(gm);
		RefreshAudio(gm); // call after Language, since it depends on that
    }

    /// <summary>
    /// Pushes the graphics fields into Unity, with shadow quality also choosing quality level 0, 1
    /// or 2. SetQualityLevel replaces the current QualitySettings with that level's values, so it
    /// has to run before the individual overrides that follow, or they would be lost.
    /// </summary>
    public void RefreshGraphicsSettings(GlobalManagers gm)
	{
		switch(m_shadowQuality)
		{
		case ShadowQualityLevel.Low:
            QualitySettings.SetQualityLevel(0, true);
            QualitySettings.shadowProjection = ShadowProjection.CloseFit;
            QualitySettings.shadowCascades = 0;
		    break;
			
		case ShadowQualityLevel.Medium:
            QualitySettings.SetQualityLevel(1, true);
            QualitySettings.shadowProjection = ShadowProjection.StableFit;
            QualitySettings.shadowCascades = 2;
		    break;
			
		case ShadowQualityLevel.High:
            QualitySettings.SetQualityLevel(2, true);
            QualitySettings.shadowProjection = ShadowProjection.StableFit;
            QualitySettings.shadowCascades = 4;
            break;
		}

        QualitySettings.shadowDistance = s_shadowDistanceRange.GetScaledValue(m_shadowDistance);

		// QUALITY_LOW is a global shader keyword, so it switches every shader that declares that
		// variant; RenderOptimizationManager.m_lowQualityShader is kept in step with it.
		switch(m_shaderQuality)
		{
		case ShaderQualityLevel.Low:
            Shader.EnableKeyword("QUALITY_LOW");
            RenderOptimizationManager.m_lowQualityShader = true;
		    break;
			
		case ShaderQualityLevel.Normal:
			Shader.DisableKeyword("QUALITY_LOW");
            RenderOptimizationManager.m_lowQualityShader = false;
            break;
		}
        // Lighting quality from 0 to 1 maps to between 0 and 8 lights, floored at 4: 1 gives 8,
        // 0.75 gives 6, and any value up to 0.5 gives 4.
        QualitySettings.pixelLightCount = Math.Max(4, Mathf.RoundToInt(m_lightingQuality * 8));
        QualitySettings.anisotropicFiltering = m_anisotropicFiltering ? AnisotropicFiltering.Enable : AnisotropicFiltering.Disable;
        QualitySettings.vSyncCount = m_vSynch ? 1 : 0;

		switch (m_TextureSize)
		{
			case TextureSize.Low:
                // A limit of 1 skips the top mip level, so textures draw at half width and height;
                // a limit of 0 uses full size.
                QualitySettings.masterTextureLimit = 1;
				break;

			case TextureSize.Normal:
                QualitySettings.masterTextureLimit = 0;
                break;
		}

        // 'low' quality for these
        QualitySettings.blendWeights = BlendWeights.TwoBones;
        // These values are set on every refresh regardless of the chosen options.
        QualitySettings.particleRaycastBudget = 128;
        QualitySettings.antiAliasing = 0;
        QualitySettings.softVegetation = false;
        QualitySettings.maximumLODLevel = 0; // 0 is highest, as far as I know
        QualitySettings.maxQueuedFrames = -1;

        if (m_windowedMode)
        {
            // SetResolution is called only when the mode or the size differs from the current
            // screen, so an unchanged setting causes no mode switch.
            bool needResChange = Screen.fullScreen || m_screenWidthWindowed != Screen.width || m_screenHeightWindowed != Screen.height;
            if (needResChange)
            {
				Screen.SetResolution(m_screenWidthWindowed, m_screenHeightWindowed, false);
            }
        }
        else
        {
            bool needResChange = !Screen.fullScreen || m_screenWidthFull != Screen.width || m_screenHeightFull != Screen.height;
            if (needResChange)
            {
                Screen.SetResolution(m_screenWidthFull, m_screenHeightFull, true);
            }
        }
    }

	public void RefreshLanguage(GlobalManagers gm)
	{
		gm.SetLocalizedLanguage (m_language);
	}

	public void RefreshAudio(GlobalManagers gm)
	{
        gm.m_VOManager.RefreshFromAudioOptions (this);
	}

	/// <summary>
	/// Reapplies the stored size and mode for m_windowedMode, comparing only width and height with
	/// the current screen and not checking Screen.fullScreen.
	/// </summary>
	public void AdjustVideoSettingsUponAltEnter()
    {
        if (m_windowedMode)
        {
            if (Screen.width != m_screenWidthWindowed || Screen.height != m_screenHeightWindowed)
            {
                Screen.SetResolution(m_screenWidthWindowed, m_screenHeightWindowed, false);
            }
        }
        else
        {
            if (Screen.width != m_screenWidthFull || Screen.height != m_screenHeightFull)
            {
                Screen.SetResolution(m_screenWidthFull, m_screenHeightFull, true);
            }
        }
	}
}

/// <summary>
/// A MonoBehaviour that carries a save/load guarantee type, IncludeForSaveLoad by default, and an
/// integer ID that defaults to -1.
/// </summary>
public class TMCSaveLoadGuaranteeComponent : MonoBehaviour 
{
	public SaveLoadGuaranteeType m_saveLoadGuarantee   = SaveLoadGuaranteeType.IncludeForSaveLoad;
    [Tooltip("If -1, then use the position as unique ID, otherwise, append this to name for uniqueID")]
	public int m_uniqueID							   = -1;
}
