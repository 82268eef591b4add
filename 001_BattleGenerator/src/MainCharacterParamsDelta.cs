/*
 * Derives attack, block and speed figures for the main character from the objects it carries and
 * its MaxSterngth, and keeps two sets of them: one taken on enable and after each GameData save,
 * and one refreshed every half second. OnEnable takes the saved set, starts the polling and
 * subscribes to OnSaved, and OnDisable undoes both. Every figure rereads
 * GameData.GetGameData().MainCharacter, so equipment changes reach the current set within half a
 * second.
 */
using DZ_RPG_Engine;

/// <summary>
/// Отображение дельты по характеристикам.
/// </summary>
using UnityEngine;
using UnityEngine.Serialization;

public class MainCharacterParamsDelta : MonoBehaviour
{
    #region deltaCharacterictics

    private float _savedStrength;
    private float _savedArmor;
    private float _savedSpeed;

    private float _currentStrength;
    private float _currentArmor;
    private float _currentSpeed;

    #endregion

    public float SavedStrength => _savedStrength;

    public float SavedArmor => _savedArmor;

    public float SavedSpeed => _savedSpeed;

    public float CurrentStrength => _currentStrength;

    public float CurrentArmor => _currentArmor;

    public float CurrentSpeed => _currentSpeed;

    /// <summary>
    /// Прием ивентов о сохранении.
    /// </summary>
    private void OnEnable()
    {
        SetSaved();
        // Unity finds GetCurrent by this name, so renaming the method silently stops the polling;
        // the delay of 0 fills the current set at once.
        InvokeRepeating("GetCurrent", 0f, 0.5f);
        GameData.OnSaved += SetSaved;
    }

    private void OnDisable()
    {
        GameData.OnSaved -= SetSaved;
        CancelInvoke("GetCurrent");
    }

    /// <summary>
    /// Запоминает сохранненные характеристики.
    /// </summary>
    private void SetSaved()
    {
        _savedStrength = GetAttackPower();
        _savedArmor = GetBlockPower();
        _savedSpeed = GetSpeed();
    }

    /// <summary>
    /// Запоминает текущие характеристики.
    /// </summary>
    private void GetCurrent()
    {
        _currentStrength = GetAttackPower();
        _currentArmor = GetBlockPower();
        _currentSpeed = GetSpeed();
    }

    /// <summary>
    /// Вычисляет наибольшую массу оружия * длину оружия, умноженную на максимальный удар персонажа / 10.
    /// </summary>
    /// <returns></returns>
    private float GetAttackPower()
    {
        var sum = 0f;
        foreach (var carried in GameData.GetGameData().MainCharacter.ClosedOnHuman.AllCarringObjects)
            if (carried.CarredRPGGameObject is Weapon weapon)
            {
                // Only the largest mass times length counts: mass 4 and length 1.5 give 6, and
                // with MaxSterngth 20 the attack is 6 * 2 = 12.
                var power = weapon.Mass * weapon.Length;
                if (power > sum) sum = power;
            }

        return sum * (GameData.GetGameData().MainCharacter.MaxSterngth / 10f);
    }

    /// <summary>
    /// Вычисляет сумму наибольшей массы оружия и защиты доспеха.
    /// </summary>
    /// <returns></returns>
    private float GetBlockPower()
    {
        var weaponPower = 0f;
        var armorPower = 0f;
        foreach (var carried in GameData.GetGameData().MainCharacter.ClosedOnHuman.AllCarringObjects)
        {
            if (carried.CarredRPGGameObject is Weapon weapon)
            {
                var power = weapon.Mass;
                if (power > weaponPower) weaponPower = power;
            }

            // The last armor in the list wins, and without armor this adds 0.
            if (carried.CarredRPGGameObject is ClothArmor armor) armorPower = armor.ArmorPower;
        }

        return weaponPower + armorPower;
    }

    /// <summary>
    /// Вычисляет 1 / (квадратный корень массы оружия / (максимальный удар / 10)), где делитель ограничен от 1 до 3.
    /// </summary>
    /// <returns></returns>
    private float GetSpeed()
    {
        var weaponPower = 0f;
        foreach (var carried in GameData.GetGameData().MainCharacter.ClosedOnHuman.AllCarringObjects)
            if (carried.CarredRPGGameObject is Weapon weapon)
            {
                var power = Mathf.Sqrt(weapon.Mass);
                // The last weapon with a positive length wins, not the heaviest one, and weapons
                // of length 0 are passed over.
                if (weapon.Length > 0) weaponPower = power;
            }
                
        // Mass 16 gives 4, and MaxSterngth 20 gives 4 / 2 = 2, so speed is 0.5; with no weapon the
        // divisor clamps to 1, so speed stays between 1/3 and 1.
        return 1f / Mathf.Clamp(weaponPower / (GameData.GetGameData().MainCharacter.MaxSterngth / 10f), 1f, 3f);
    }

    private void Update()
    {
        
    }
}
