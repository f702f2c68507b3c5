/*
 * Reads the comma-separated list of target scrap values from the BepInEx config file once, at
 * construction, into an int array that the detectors check scrap values against.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using GameNetcodeStuff;
using UnityEngine;

namespace ScrapValueDetector
{
    internal class Config
    {
        public int[] TargetValues { get; private set; }

        public Config(ConfigFile cfg)
        {
            var targetValues = cfg.Bind(
                "General",
                "TargetValues",
                "69,77,420",
                "Comma-separated scrap values to detect. Entries that are not whole numbers are ignored."
            );
            // The entry is parsed only here, so edits to it take effect only when a new Config is
            // built.
            TargetValues = ParseIntList(targetValues.Value);
        }

        private int[] ParseIntList(string str)
        {
            var result = new List<int>();
            foreach (var entry in str.Split(","))
            {
                // int.TryParse accepts spaces around a number, so "69, 77" yields both values; any
                // other entry is skipped, and an empty string yields an empty array.
                if (int.TryParse(entry, out int value))
                {
                    result.Add(value);
                }
            }
            return result.ToArray();
        }
    }
}
