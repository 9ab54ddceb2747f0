/*
 * Keeps the channel passed to its constructor, and declares a static RpcId property and a Send
 * method.
 */
using UnityEngine;


namespace Easy.Network
{
    public class Session 
    {
        

        private BaseChannel channel;
   

      


        public Session(BaseChannel channel) 
        {
            this.channel = channel;

        }
        private static int RpcId { get; set; }


        public void Send() {
            
        }
    }
}
