/*
 * Maps difficulty ids to curves that give a spawn incidence for an altitude. Awake fills the
 * lookup from the inspector-set array, and GetDifficultyDataForId serves it afterwards. Each
 * DifficultyData normalises an altitude into its min–max range, evaluates its curve there and
 * caches the result per altitude.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChunkDifficulty : MonoBehaviour {
	public DifficultyData[] difficultyCurves;
	
	private Dictionary<string, DifficultyData> dataDict = new Dictionary<string, DifficultyData>();

	/// <summary>
	/// Returns null with a warning for an unknown id, so callers must handle a missing curve.
	/// </summary>
	public DifficultyData GetDifficultyDataForId(string id) {
        if (dataDict.ContainsKey(id)) {
            return dataDict[id];
        } else {
            Debug.LogWarning("Could not find difficulty curve with id " + id);
            return null;
        }
    }

    private void Awake() {
        // For easier data entry, combine duplicate curves
        for (int i = 0; i < difficultyCurves.Length; i++) {
            DifficultyData data = difficultyCurves[i];
            string id = data.id;
            // When an id is repeated, the entry that appears later in the array replaces the
            // earlier one.
            if (!dataDict.ContainsKey(id)) {
                dataDict.Add(id, data);
            } else {
                Debug.LogError("Difficulty curve " + id + " appears more than once. Will be replaced. Revise the IDs.");

                dataDict[id] = data;
            }
        }
    }

    [Serializable]
    public class DifficultyData {
        public string id;
        public bool enabled = true;
        public AnimationCurve altitudeDistribution;
        public int scaleMin;
        public int scaleMax;

        private Dictionary<int, float> cachedIncidenceDict = new Dictionary<int, float>();

        /// <summary>
        /// A scaleMax of zero or less is treated as unset and replaced by the range 0–1000.
        /// </summary>
        public void Init() {
            if (scaleMax <= 0) {
                scaleMin = 0;
                scaleMax = 1000;
            }
        }

        /// <summary>
        /// Results are cached by the raw altitude before clamping, and the cache is checked before
        /// the enabled and range tests. A cached value is therefore returned even if those fields
        /// change later.
        /// </summary>
        public float ComputeIncidenceForAltitude(int altitude) {
            if (cachedIncidenceDict.ContainsKey(altitude)) {
                return cachedIncidenceDict[altitude];
            }

            if (!enabled) return 0;
            
            // The range must span at least two units. For example, min 10 with max 11 returns 0
            // and is never cached.
            if (scaleMax <= scaleMin + 1) {
                Debug.LogWarning("ComputeIncidenceForAltitude() There is insufficient space between min and max altitude distribution for difficulty curve " + id + ", returning incidence 0");
                return 0;
            }
            
            int clampedAlt = Mathf.Clamp(altitude, scaleMin, scaleMax);
            // Maps the altitude to 0..1. With min 0 and max 1000, altitude 250 evaluates the curve
            // at 0.25, and 1500 clamps to 1000 and evaluates at 1.
            float distance = (float)(clampedAlt - scaleMin) / (scaleMax - scaleMin);
            float val = altitudeDistribution.Evaluate(distance);
            cachedIncidenceDict.Add(altitude, val);
            return val;
        }
    }
}
