/*
 * Declares the detect key binding, registered through LethalCompanyInputUtils and defaulting to
 * the keyboard equals key.
 */
using System;
using LethalCompanyInputUtils.Api;
using UnityEngine.InputSystem;

namespace ScrapValueDetector;

public class ScrapValueDetectorInputActions : LcInputActions
{
    [InputAction(KeyboardControl.Equals, Name = "Detect Valuable Scrap")]
    public InputAction DetectKey { get; set; } = null!;
}
