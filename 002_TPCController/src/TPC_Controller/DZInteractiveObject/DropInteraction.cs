/*
 * Ends a hold: on start it breaks the first HoldInteraction on the master whose master and
 * submessive objects match this drop's, and it leaves any other hold alone.
 */
namespace TPC_Controller.DZInteractiveObject
{
    public class DropInteraction : Interaction
    {
        public DropInteraction(InteractiveObject masterObject, InteractiveObject submessiveObject) : 
                            base(masterObject, submessiveObject)
        {}


        protected override void VirtualStart()
        {        
            foreach (var intr in MasterObject.ActiveInteractions)
            {
                if (intr.MasterObject == MasterObject &&
                    intr.SubmessiveObject == SubmessiveObject &&
                    intr is HoldInteraction)    
                {
                    intr.Break();
                    break;
                }
            }
        }
    }    

}
