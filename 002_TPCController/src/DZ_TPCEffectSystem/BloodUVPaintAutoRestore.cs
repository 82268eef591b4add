/*
 * Counts index up by 0.01 each second. Once index passes 1, it restores the object's UV paint,
 * drops the object from BloodUVPaintController's painted-count table and removes this component.
 * Setting index back to 0 restarts the wait, which from 0 lasts about 100 seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using iRobi;

namespace DZ_TPCEffectSystem
{
    public class BloodUVPaintAutoRestore : MonoBehaviour
    {
        public Texture2D _restore;
        public float index;

        void Start()
        {
            InvokeRepeating("Restore", 1, 1);
        }

        private void OnDestroy()
        {
        }

        void Restore()
        {
            index += 0.01f;
            if (index > 1)
            {
                UVPaint.FullRestore(gameObject);
                BloodUVPaintController.ObjectsPaintedCount.Remove(gameObject);
                Destroy(this);
            }
        }
    }
}
