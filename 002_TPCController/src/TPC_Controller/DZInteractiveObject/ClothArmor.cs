/*
 * Wearable takeble object that reacts to its own hold interactions being added or removed. When an
 * onBody hold starts, it starts a BlockInteraction between the holding Human and this armor and
 * dresses the holder with the matching cloth asset. When that hold ends, it undresses the holder
 * and breaks every active BlockInteraction whose submissive object is this armor. The handlers are
 * subscribed in the constructor and unsubscribed in Destroy.
 */
namespace TPC_Controller.DZInteractiveObject
{
    public class ClothArmor : TakebleObject
    {
        private int _appearance;
        private float _blockPower = 0.5f;

        public ClothArmor(int appearance, float blockPower, UnityEngine.Transform takebleObjectTransform) : base(takebleObjectTransform)
        {
            _blockPower = blockPower;
            _appearance = appearance;
            OnAddActiveInteraction += OnAddInteraction;
            OnRemoveActiveInteraction += OnRemoveInteraction;
        }

        /// <summary>
        /// Chains to the main constructor, passing a null transform to the base constructor.
        /// </summary>
        public ClothArmor(int appearance, float blockPower) : this(appearance, blockPower, null)
        {
        }

        public float BlockPower
        {
            get { return _blockPower; }
        }

        public int Appearance
        {
            get { return _appearance; }
        }

        public override void Destroy()
        {
            base.Destroy();
            OnAddActiveInteraction -= OnAddInteraction;
            OnRemoveActiveInteraction -= OnRemoveInteraction;
        }

        private void OnAddInteraction(Interaction intr)
        {
            HoldInteraction hIntr = intr as HoldInteraction;
            if (hIntr != null && hIntr.TakingType == TakingTypes.onBody)
            {
                new BlockInteraction(hIntr.MasterObject as Human, this).Start();
                // Appearance indexes the Clothes collection of the shared asset, so it must be a
                // valid index there.
                CharacterBuilderStatic.DressCloth(hIntr.MasterObject.ObjTransform, TPCComponentsAsset.Instance.Clothes[Appearance]);
            }
        }

        private void OnRemoveInteraction(Interaction intr)
        {
            HoldInteraction hIntr = intr as HoldInteraction;
            if (hIntr != null && hIntr.TakingType == TakingTypes.onBody)
            {
                CharacterBuilderStatic.DressCloth(hIntr.MasterObject.ObjTransform);
                foreach (Interaction interaction in ActiveInteractions)
                {
                    if (interaction is BlockInteraction && interaction.SubmessiveObject == this)
                    {
                        interaction.Break();
                    }
                }
            }
        }
    }
}
