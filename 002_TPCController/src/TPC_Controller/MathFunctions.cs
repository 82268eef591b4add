/*
 * Gathers the formulas that scale attacks, weapon timing and blocking, each a linear function of
 * one or two inputs.
 */
using UnityEngine;

namespace TPC_Controller
{
    public class MathFunctions
    {
        // Player
        public static float AttackPowerMultiplier(float maxStrength)
        {
            // Strength 10 is the neutral value: 15 gives 1.5. The speed multiplier below uses the
            // same scale.
            return maxStrength / 10.0f;
        }

        public static float AttackSpeedMultiplier(float maxStrength)
        {
            return maxStrength / 10.0f;
        }

        public static float AttackEndurenceRate(float weaponAttackPower)
        {
            return weaponAttackPower / 2.0f;
        }

        public static float AttackMultiplierGrow(float deltaTime)
        {
            return deltaTime * 2;
        }

        public static float AttackMultiplierEndurenceRate(float deltaTime)
        {
            // Equal to deltaTime * 5, so one unit drains in 0.2 seconds.
            return deltaTime * (1 / 0.2f);
        }

        // Weapon
        public static float WeaponAttackPower(float length, float mass)
        {
            // Example: length 1.2 and mass 2 give 2.4.
            return length * mass;
        }

        public static float WeaponAttackDuration(float mass)
        {
            return mass / 2.0f;
        }

        public static float WeaponAttackDelay(float mass)
        {
            return mass / 4.0f;
        }

        public static float WeaponAttackDistance(float length)
        {
            return length + 1.0f;
        }

        public static float WeaponBlockRegeneration(float deltaTime, float maxBlockPower)
        {
            // Restores a quarter of maxBlockPower per second: maxBlockPower 8 regains 2 per
            // second.
            return deltaTime * 0.25f * maxBlockPower;
        }

        public static float WeaponRecalculateDamageValue(float damageValue, float blockValue)
        {
            // Goes negative when the block exceeds the damage; no clamping is done here.
            return damageValue - blockValue;
        }
    }
}
