/*
 * Builds a static, de-duplicated list of screen resolutions once, first from the sizes the display
 * reports and then from a fixed table, and sorts the list from smallest to largest. Each entry
 * keys itself as width x height, and only entries reported by the display get a trailing asterisk
 * in their name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScreenResolutionData
{
    #region "Static Definitions"
    public static List<ScreenResolutionData> List = new List<ScreenResolutionData>();
    public static Dictionary<string, ScreenResolutionData> Dictionary = new Dictionary<string, ScreenResolutionData>();

    public static ScreenResolutionData BestMatchingAvailableNativeResolution = null;

    #region "User-defined resolutions"
    /// <summary>
    /// Guards Initialize so that repeat calls do nothing and the static list and dictionary are
    /// filled only once.
    /// </summary>
    private static bool HasInitialized = false;
    //THIS IS OF FORM {width, height}
    public static int[][] DefinedResolutions = new int[][] {
        new int[] { 800, 600 },
        new int[] { 1024, 600 }, //for 1024x600 display
        new int[] { 1024, 768 },
        new int[] { 1280, 600 }, //good for Zen Backpack
        new int[] { 1280, 720 },
        new int[] { 1280, 768 },
        new int[] { 1280, 960 },
        new int[] { 1280, 1024 },
        new int[] { 1400, 1050 },
        new int[] { 1680, 1050 }
    };
    #endregion
    #endregion

    public string Name = "";
    public string Key = "";
    public int Width = 0;
    public int Height = 0;
    public int TotalPixels = 0;
    public bool IsDefinitelySupported = false;
    /// <summary>
    /// Example: 1920 by 1080 reported by the display gives Key "1920x1080", Name "1920x1080 *" and
    /// TotalPixels 2073600.
    /// </summary>
    public ScreenResolutionData(int Width, int Height, bool IsDefinitelySupported)
    {
        this.Width = Width;
        this.Height = Height;
        this.TotalPixels = this.Width * this.Height;
        this.IsDefinitelySupported = IsDefinitelySupported;
        this.Key = this.Width + "x" + this.Height;
        this.Name = this.Key + (this.IsDefinitelySupported ? " *" : "");
    }
    public static void Initialize()
    {
        if (HasInitialized) return;
        HasInitialized = true;

        ScreenResolutionData toSave;

        foreach (UnityEngine.Resolution possibleRes in Screen.resolutions)
        {
            // Any size under 800 wide or 600 tall is dropped.
            if (possibleRes.height < 600 || possibleRes.width < 800) continue;
            toSave = new ScreenResolutionData(possibleRes.width, possibleRes.height, true);
            // The dictionary check skips duplicate sizes, such as the same size reported more than
            // once.
            if (Dictionary.ContainsKey(toSave.Key)) continue;

            Dictionary.Add(toSave.Key, toSave);
            List.Add(toSave);
        }
        // Fixed sizes are added after the display's sizes, so a size the display also reports
        // keeps its asterisk and the table's copy is skipped.
        foreach (int[] possibleRes in DefinedResolutions)
        {
            if (possibleRes[1] < 600 || possibleRes[0] < 800) continue;
            toSave = new ScreenResolutionData(possibleRes[0], possibleRes[1], false);
            if (Dictionary.ContainsKey(toSave.Key)) continue;

            Dictionary.Add(toSave.Key, toSave);
            List.Add(toSave);
        }

        SortListOfResolutions(List);
    }
    private static void SortListOfResolutions(List<ScreenResolutionData> ListToSort)
    {
        // Orders by total pixels, then height, then width, all ascending. Example: 1280x600
        // (768000 pixels) sorts before 1024x768 (786432 pixels), despite being wider.
        ListToSort.Sort(delegate (ScreenResolutionData s1, ScreenResolutionData s2)
        {
            int pixels = s1.TotalPixels.CompareTo(s2.TotalPixels);
            if (pixels != 0) return pixels;

            int height = s1.Height.CompareTo(s2.Height);
            if (height != 0) return height;

            int width = s1.Width.CompareTo(s2.Width);
            return width;
        });
    }
}
