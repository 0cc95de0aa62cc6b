/*
 * Plays pooled particle effects by string id through a static entry point. Awake records the scene
 * instance and clears the id cache. The first Play after that builds the cache from effects, and
 * each Effect cycles through its own array of systems.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EffectPool : MonoBehaviour {

    static EffectPool api;
    static Dictionary<string, Effect> cache;

    [Serializable]
    public class Effect {
        public string id;
        public Material mat;
        public Vector3 offset;
        public ParticleSystem[] pool;
        int lastIndex;


        /// <summary>
        /// Systems are reused round-robin, and the pool must hold at least one. A pool of 3 plays
        /// 0, 1, 2, 0, so the fourth call restarts the first system even if it is still running.
        /// </summary>
        public void Play(Vector3 position, Color? color) {
            var fx = this.pool[this.lastIndex];
            fx.transform.position = position + this.offset;

            if (color != null) {
                var renderer = fx.gameObject.GetComponent<Renderer>();
                if (renderer != null) {

                    // A color swaps in a material cloned from mat. Without a color, the renderer
                    // keeps whatever material it had last.
                    renderer.material = MaterialEmissionColor.GetClonedMaterial( this.mat, (Color) color);

                }
            }

            fx.Play(true);

            this.lastIndex = (this.lastIndex + 1) % this.pool.Length;
        }
    }

    public Effect[] effects;

    public static void Play(string effectId, Vector3 position, Color? c = null) {
        if (api == null) {
            Debug.LogWarning("EffectPool not yet ready!");
            return;
        }

        // Built from the effects present at the first Play after the pool's Awake. Duplicate ids
        // throw and unknown ids are ignored.
        if (cache == null) {
            InitCache();
        }

        if (cache.TryGetValue(effectId, out Effect fx)) {
            fx.Play(position, c);
        }
    }

    static void InitCache() {
        EffectPool.cache = new Dictionary<string, Effect>();

        for (int i = 0; i < api.effects.Length; i++) {
            Effect e = api.effects[i];
            cache.Add(e.id, e);
        }
    }

    private void Awake() {
        api = this;
        cache = null;
    }
}
