/*
 * Makes a character flicker while its HumanAdapter reports a positive UndeadDelay. Each
 * FixedUpdate starts or stops the effect and then toggles the affected renderers. StartEffect does
 * its setup only once per episode, saving the shared materials of each enabled non-particle
 * renderer. StopEffect restores them, re-enables the renderers and clears both maps, so the next
 * episode starts fresh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AdapterRPGtoTPC {
    public class UndeadVisualEffect : MonoBehaviour {

        private HumanAdapter _humAdapter;
        /// <summary>
        /// Original shared materials for each renderer, restored by StopEffect; a non-empty map
        /// marks the effect as active.
        /// </summary>
        private Dictionary<Renderer, Material[]> _rememberedMaterials = new Dictionary<Renderer, Material[]>();
        /// <summary>
        /// The renderers that UpdateEffect toggles.
        /// </summary>
        private Dictionary<Renderer, Material[]> _effectMaterials = new Dictionary<Renderer, Material[]>();
        // Use this for initialization
        void Start ()
        {
            _humAdapter = GetComponent<HumanAdapter>();
        }
	
        void FixedUpdate () {
            // Without a HumanAdapter on the same object, the component removes itself.
            if (_humAdapter == null)
            {
                Object.Destroy(this);
                return;
            }

            if (_humAdapter.UndeadDelay > 0)
            {
                StartEffect();
            }
            else
            {
                StopEffect();
            }
           
            UpdateEffect();
        }

        private void UpdateEffect()
        {
            foreach (var materialyDict in _effectMaterials)
            {
                if(materialyDict.Key == null)
                    continue;
                // sin(t * 20) + 1 ranges from 0 to 2, so the renderer is hidden only while the
                // value is 0.2 or less, which means sin ≤ -0.8. This gives a short blink about
                // every 0.31 seconds.
                materialyDict.Key.enabled = Mathf.Sin(Time.fixedTime * 20) + 1 > 0.2f;
            }
        }

        private void StartEffect()
        {
            if(_rememberedMaterials.Count > 0)
                return;
            
            foreach (var iter in GetComponentsInChildren<Renderer>())
            {
                // Renderers that are already disabled are skipped, so StopEffect, which sets
                // enabled to true, leaves them alone.
                if(iter is ParticleSystemRenderer || !iter.enabled)
                    continue;
                _rememberedMaterials.Add(iter, iter.sharedMaterials);

                var newMaterials = new List<Material>();

                foreach (var material in _rememberedMaterials[iter])
                {
                    newMaterials.Add(material);
                }
                iter.sharedMaterials = newMaterials.ToArray();
                _effectMaterials.Add(iter, iter.sharedMaterials);
            }
        }

        private void StopEffect()
        {
            if(_rememberedMaterials.Count <= 0)
                return;
            
            foreach (var iter in _rememberedMaterials)
            {
                // Renderers destroyed in the meantime compare equal to null in Unity and are
                // skipped.
                if (iter.Key == null)
                {
                    continue;
                }
                iter.Key.sharedMaterials = iter.Value;
                iter.Key.enabled = true;
            }
            
            _rememberedMaterials.Clear();
            _effectMaterials.Clear();

        }
    }
}
