using UnityEngine;

namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>
    /// Interface for receiving discovery notifications.
    /// </summary>
    public interface IDiscoveryListener
    {
        /// <summary>
        /// A discovered endpoint arrives as full details, while a lost one arrives only as its
        /// identifier string.
        /// </summary>
        void OnEndpointFound(EndpointDetails discoveredEndpoint);
        void OnEndpointLost(string lostEndpointId);
    }

    /// <summary>
    /// Interface for receiving incoming messages.
    /// </summary>
    public interface IMessageListener
    {
        /// <summary>
        /// Called when a message has been received from the given endpoint.
        /// </summary>
        /// <param name="remoteEndpointId">Identifies the endpoint that sent the message.
        /// This is the same identifier as was given to this listener in the discovery
        /// or connection callbacks.</param>
        /// <param name="data">Raw received bytes.</param>
        /// <param name="isReliableMessage">True if this message was sent reliably.
        /// False otherwise.</param>
        void OnMessageReceived(string remoteEndpointId, byte[] data, bool isReliableMessage);

        /// <summary>
        /// Called when a remote endpoint has disconnected from us.
        /// </summary>
        /// <param name="remoteEndpointId">Remote endpoint identifier.</param>
        void OnRemoteEndpointDisconnected(string remoteEndpointId);

    }

    /// <summary>
    /// Success is explicitly 0, and VersionUpdateRequired and InternalError follow as 1 and 2, so
    /// the default value reads as success.
    /// </summary>
    public enum InitializationStatus
    {   
        /// <summary>
        /// Initialized successfully.
        /// </summary>
        Success = 0,
        
        /// <summary>
        /// Google play services is too old, and needs to be updated.
        /// </summary>
        VersionUpdateRequired,

        /// <summary>
        /// other error.
        /// </summary>
        InternalError
    }

}
