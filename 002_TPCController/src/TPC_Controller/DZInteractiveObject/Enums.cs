namespace TPC_Controller.DZInteractiveObject
{
     public enum HoldAnimationTypes { neutral, oneHandSword, twoHandSword, leftTourch}
    /// <summary>
    /// none (0) is the default, meaning nothing is taken.
    /// </summary>
    public enum TakingTypes { none, inBothHands, inRightHand, inLeftHand, onLeftBelt, onRightBelt, onSpineRightToLeft, onSpineLeftToRight, onBody,
        // Synonyms used by the menu part (StaticCharacterCustomizator); same numbers as CarringType.
        Side_Right = inRightHand, Side_Left = inLeftHand, Belt = onLeftBelt, Back = onBody}

}
