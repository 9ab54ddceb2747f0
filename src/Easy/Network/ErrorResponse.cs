/*
 * Holds an error code, a message and an RPC id as a response.
 */
using UnityEngine;

namespace Easy.Network
{
    public class ErrorResponse  : IResponse
    {
        public int Error { get; set; }
        public string Message { get; set; }
        public int RpcId { get; set; }  
    }
}
