/*
 * Adds and strips a distance line in a scan node's subtext; the line is found by its fixed
 * "\n(distance: " prefix.
 */
using GameNetcodeStuff;
using UnityEngine;

namespace ScrapValueDetector;

internal static class ScanNodePropertiesExtensions
{
    // Inject 'distance: $number yards' hint.
    public static void AddDistanceHint(this ScanNodeProperties self, PlayerControllerB playerScript)
    {
        // Clears first, so repeated calls leave one hint rather than a growing list.
        self.ClearDistanceHint();
        var grabbableObj = self.GetComponentInParent<GrabbableObject>();
        if (grabbableObj != null)
        {
            var distance = Vector3.Distance(playerScript.transform.position, grabbableObj.transform.position);
            // Rounds to one decimal place, so 12.34 becomes 12.3.
            var roundedDistance = Mathf.Round(distance * 10.0f) / 10.0f;
            self.subText += $"\n(distance: {roundedDistance:F1})";
        }
    }

    // In case of custom reassigned values, clean up the distance hint.
    public static void ClearDistanceHint(this ScanNodeProperties self)
    {
        var pos = self.subText.IndexOf("\n(distance: ");
        if (pos != -1)
        {
            // Cuts everything from the marker onward, so any text added after the hint is removed
            // with it.
            self.subText = self.subText.Substring(0, pos);
        }
    }
}
