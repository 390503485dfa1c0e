using UnityEngine;

///<summary>
/// Utility functions, depends on logging systems defined here
///<summary>
public static class Utils
{
    enum LogLevel
    {
        /// <summary>
        /// The order matters: a message is shown when logLevel is at or below its level, so NONE
        /// hides all of them.
        /// </summary>
        ALL, LOG, WARNING, ERROR, NONE
    };

    /// <summary>
    /// Log debugging messages about a specific subject
    /// </summary>
    private static LogLevel logLevel = LogLevel.ALL;

    /// <summary>
    /// Wrapper for the Debug.Log method, adding format support
    /// </summary>
    public static void Log(string fmt, params object[] list)
    {
        // Release builds log nothing, whatever logLevel says.
        if (UnityEngine.Debug.isDebugBuild && logLevel <= LogLevel.LOG)
        {
            // fmt goes to string.Format, so literal braces in a message must be doubled.
            Debug.Log(string.Format(fmt, list));
        }
    }

    /// <summary>
    /// Wrapper for the Debug.LogWarning method, adding format support
    /// </summary>
    public static void LogWarning(string fmt, params object[] list)
    {
        if (UnityEngine.Debug.isDebugBuild && logLevel <= LogLevel.WARNING)
        {
            Debug.LogWarning(string.Format(fmt, list));
        }
    }

    /// <summary>
    /// Wrapper for the Debug.LogError method, adding format support
    /// </summary>
    public static void LogError(string fmt, params object[] list)
    {
        if (UnityEngine.Debug.isDebugBuild && logLevel <= LogLevel.ERROR)
        {
            Debug.LogError(string.Format(fmt, list));
        }
    }

    /// <summary>
    /// Returns the first parent of a gameObject with the tag {0}
    /// </summary>
    public static GameObject FindParentWithTag(GameObject obj, string tag)
    {
        // Starts at the parent, so obj's own tag is never matched; null when no ancestor has the
        // tag.
        for (Transform t = obj.transform.parent; t != null; t = t.transform.parent)
        {
            if (t.tag == tag)
            {
                return t.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Wrapper for Handheld.PlayFullScreenMovie
    /// </summary>
    public static void PlayMovie(string relativePath, Color background, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode = FullScreenMovieScalingMode.AspectFit)
    {
        Handheld.PlayFullScreenMovie(relativePath, background, controlMode, scalingMode);
    }

}
