/*
 * Writes messages tagged "[Introloop]" to the Unity console. Both functions log only when
 * IntroloopPlayer.Instance has logInformation enabled in its settings.
 */
using System;
using UnityEngine;
using LorreNex.FinalSpike;

/// <summary>
/// Static logging functions for Introloop. Logging can be enabled/disabled for all functions in the Introloop Inspector.
/// </summary>
public static class IntroloopLogger
{
    /// <summary>
    /// Logs a message. Logging can be enabled/disabled in the Introloop Inspector
    /// </summary>
    /// <param name="logMessage">The message to be logged</param>
    public static void Log(String logMessage)
    {
        if (IntroloopPlayer.Instance.introloopSettings.logInformation)
        {
            Debug.Log("[Introloop] " + logMessage);
        }
    }

    /// <summary>
    /// Logs an error. Logging can be enabled/disabled in the Introloop Inspector
    /// </summary>
    /// <param name="logMessage">The error message to be logged</param>
    public static void LogError(String logMessage)
    {
        if (IntroloopPlayer.Instance.introloopSettings.logInformation)
        {
            // Errors are also sent through Debug.Log. Only the red rich-text tag sets them apart
            // from normal messages.
            Debug.Log("<color=red>[Introloop]</color> " + logMessage);
        }
    }
}
