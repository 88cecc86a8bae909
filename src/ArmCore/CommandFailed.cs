using System.Linq;

namespace NorleNor.ArmCore
{
    //************* IN CASE THE COMMAND HAS FAILED **************
    class CommandFailed : ArmCommandState
    {
        /*********************************************************************************
        * Constructor & Member Variables
        * 
        *    Feeding off existing command object
        * *******************************************************************************/
        public CommandFailed(ArmCommandState armCommand) : this(armCommand.armRequest)
        {
        }


        /*********************************************************************************
        * Create the object from the ARM Connect State Machine context
        * It should also set all context properties.
        * 
        * Common Group
        * *******************************************************************************/
        public CommandFailed(ArmCommandContext _armRequest) 
        {
            armRequest = _armRequest;
        }

        public override byte[] GetRequestCommand()
        {
            // There is nothing to request from the device in this state.
            return new byte[0];
        }

        /// <summary>
        /// Sends nothing and moves straight back to Idle.
        /// </summary>
        public override byte[] GetSetCommand()
        {
            StateResolution(false);
            return new byte[0];
        }

        public override void ProcessData(int[] data)
        {

        }

        private void SetPropertiesForContext()
        {

        }

        protected override void StateResolution(bool error)
        {
            // With error set, armCommand is left unchanged, so the machine stays in CommandFailed.
            if(error)
            {
               
            }
            else
            {
                armRequest.armCommand = new Idle(this);
            }
        }
    }
}
