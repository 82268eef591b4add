namespace TPC_Controller.DZInteractiveObject
{
     public enum HoldAnimationTypes { neutral, oneHandSword, twoHandSword, leftTourch}
    /// <summary>
    /// none (0) is the default, meaning nothing is taken.
    /// </summary>
    public enum TakingTypes { none, inBothHands, inRightHand, inLeftHand, onLeftBelt, onRightBelt, onSpineRightToLeft, onSpineLeftToRight, onBody}

}
