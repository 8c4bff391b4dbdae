/*
 * Holds font sizing values and an optional table of per-pair spacing adjustments looked up by
 * ordered character pair. The parameterless constructor sets fixed defaults (size 16, spacing 1.1,
 * baseline 0.8) and builds no table, so GetKerning then returns 0 for every pair.
 */
using System;
using System.Collections.Generic;

internal class FontMetrics {
    private uint baseSize;
    private float lineSpacing;
    private float baseline;
    private Dictionary<CharPair, float> kerning;
    private uint tightening;

    public FontMetrics() {
        this.baseSize = 0x10;
        this.lineSpacing = 1.1f;
        this.baseline = 0.8f;
        this.tightening = 0;
    }

    public FontMetrics(uint baseSize, float lineSpacing, float baseline, List<KerningPair> pairs, uint tightening) {
        this.baseSize = baseSize;
        this.lineSpacing = lineSpacing;
        this.baseline = baseline;
        this.kerning = new Dictionary<CharPair, float>();
        // Pairs are stored unless IsSkipped rejects them; a repeated left/right pair makes
        // Dictionary.Add throw.
        foreach (KerningPair pair in pairs) {
            if (!this.IsSkipped(pair)) {
                this.kerning.Add(new CharPair(pair.Left, pair.Right), pair.Spacing);
            }
        }
        this.tightening = tightening;
    }

    private bool IsSkipped(KerningPair pair) {
        // Skips a pair only when both characters fall in the inclusive range '!' to '>'.
        return (((pair.Left >= '!') && (pair.Left <= '>')) && ((pair.Right >= '!') && !(pair.Right > '>')));
    }

    public uint BaseSize {
        get { return this.baseSize; }
    }

    public float LineSpacing {
        get { return this.lineSpacing; }
    }

    public float Baseline {
        get { return this.baseline; }
    }

    public float GetKerning(char first, char second) {
        if (this.kerning == null) {
            return 0f;
        }
        float num;
        if (this.kerning.TryGetValue(new CharPair(first, second), out num)) {
            return num;
        }
        return 0f;
    }

    public uint Tightening {
        get { return this.tightening; }
    }

    /// <summary>
    /// Dictionary key that relies on the struct's default field-wise equality and hashing.
    /// </summary>
    private struct CharPair {
        private char first;
        private char second;
        public CharPair(char first, char second) {
            this.first = first;
            this.second = second;
        }
    }
}
