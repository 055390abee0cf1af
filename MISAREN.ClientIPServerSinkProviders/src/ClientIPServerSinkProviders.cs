using System.IO;
using System.Net;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Channels;

namespace MISAREN.ClientIPServerSinkProviders
{
	/// <summary>
	/// Provides methods for creating a sink functioned by the 
	/// <see cref="ClientIPServerSink"/> class.
	/// </summary>
	/// <remarks>
	/// The <see cref="ClientIPServerSink"/> makes the remote client's IP address 
	/// available to any object that has access to the call context. 
	/// The address is placed in the call context under the key name 
	/// 'ClientIPAddress'. The physical channel that uses this sink must be able 
	/// to supply the remote IP address in the '__IPAddress' header. 
	/// </remarks>
	public class ClientIPServerSinkProvider : IServerFormatterSinkProvider
	{
		/// <summary>
		/// The next provider in the provider chain.
		/// </summary>
		private IServerChannelSinkProvider next = null;


		/// <summary>
		/// Creates a new instance of the <see cref="ClientIPServerSinkProvider"/>.
		/// </summary>
		public ClientIPServerSinkProvider() {}


		/// <summary>
		/// Creates a new instance of the <see cref="ClientIPServerSinkProvider"/>.
		/// </summary>
		/// <param name="_properties">A collection of properties with which to configure the provider.</param>
		/// <param name="_providerData">Information from the configuration file.</param>
		public ClientIPServerSinkProvider(
			IDictionary _properties, 
			ICollection _providerData) {}


		/// <summary>
		/// Creates a new sink chain.
		/// </summary>
		/// <remarks>
		/// The sink chain is created by calling the next provider in the chain. 
		/// The first sink is created and linked with the next sink in the chain. 
		/// The first sink of the chain is returned to the caller.
		/// </remarks>
		/// <param name="_channel">The channel for which to construct the sinks.</param>
		/// <returns>The first sink of the newly created sink chain.</returns>
		public IServerChannelSink CreateSink(IChannelReceiver _channel)
		{
			IServerChannelSink next_sink = null;
			if (next != null) {
				next_sink = next.CreateSink(_channel);
				// A next provider that yields no sink makes the whole chain null rather than
				// building this sink with nothing behind it.
				if (next_sink == null) return null;
			}
			// With no next provider this sink is created with a null next sink and becomes the end
			// of the chain.
			return new ClientIPServerSink(next_sink);
		}


		/// <summary>
		/// Adds no channel data.
		/// </summary>
		/// <param name="channelData">The channel's configuration data.</param>
		public void GetChannelData(IChannelDataStore channelData) {}
		
		
		/// <summary>
		/// Gets or sets the next provider in the sink provider chain.
		/// </summary>
		public IServerChannelSinkProvider Next {
			get { return next; }
			// Setting this after CreateSink has run does not affect sinks already built, because
			// each sink keeps its own reference to the next sink.
			set { next = value; }
		}

	}


	/// <summary>
	/// Makes the remote client's IP address available to objects.
	/// </summary>
	/// <remarks>
	/// The remote client's IP address is set in the call context under the key 
	/// name 'ClientIPAddress'. The physical channel must set the __IPAddress 
	/// property in its headers.
	/// </remarks>
	public class ClientIPServerSink : BaseChannelObjectWithProperties, IServerChannelSink
	{
		private IServerChannelSink nextSink;

		/// <summary>
		/// Creates a sink.
		/// </summary>
		/// <param name="_nextSink">The next sink in the sink chain.</param>
		public ClientIPServerSink(IServerChannelSink _nextSink)
		{
			nextSink = _nextSink;
		}


		/// <summary>
		/// Gets the next server channel sink.
		/// </summary>
		/// <value>The next server sink in the sink chain.  
		/// If a sink is the last in the chain, this propery always returns 'null'.</value>
		public IServerChannelSink NextChannelSink { get { return nextSink; } }


		/// <summary>
		/// Gets a stream to which the sink writes the response message.
		/// </summary>
		/// <remarks>
		/// Calls GetResponseStream([param]) on the next sink in the chain.
		/// </remarks>
		/// <returns>The stream on which to write the response message, or 'null' to let the channel create the stream.</returns>
		public Stream GetResponseStream(
			IServerResponseChannelSinkStack _sinkStack, 
			object _state, 
			IMessage _msg,
			ITransportHeaders _headers)
		{
			// Unlike ProcessMessage, this does not check for a null next sink, so a sink at the
			// end of the chain fails here.
			return nextSink.GetResponseStream(_sinkStack, _state, _msg, _headers);
		}


		/// <summary>
		/// Processes a message.
		/// </summary>
		/// <remarks>
		/// The remote client's IP address is obtained from the '__IPAddress' property in the 
		/// _requestHeaders parameter. If 'nextSink' is not null this function calls 
		/// ProcessMessage([params]) on the next sink in the chain; otherwise it sets 
		/// the outputs to 'null' and returns ServerProcessing.Complete.
		/// </remarks>
		/// <param name="_sinkStack">The tack of sinks.</param>
		/// <param name="_requestMsg">The message to process.</param>
		/// <param name="_requestHeaders">The headers to process.</param>
		/// <param name="_requestStream">The stream to process.</param>
		/// <param name="_responseMsg">Outputs the response message.</param>
		/// <param name="_responseHeaders">Outputs the response headers.</param>
		/// <param name="_responseStream">Outputs the response stream.</param>
		/// <returns>A ServerProcessing value describing the next action to be taken in processing this message.</returns>
		public ServerProcessing ProcessMessage(
			IServerChannelSinkStack _sinkStack, 
			IMessage _requestMsg, 
			ITransportHeaders _requestHeaders, 
			Stream _requestStream, 
			out IMessage _responseMsg,
			out ITransportHeaders _responseHeaders, 
			out Stream _responseStream)
		{
			// The address is stored only when a next sink exists; a sink at the end of the chain
			// never touches the call context and answers with empty outputs.
			if (nextSink != null) {
				// The 'as' cast leaves the value null when the channel supplies no '__IPAddress'
				// header or stores something other than an IPAddress, so readers of
				// 'ClientIPAddress' must expect null.
				IPAddress remote_ip_address = _requestHeaders[CommonTransportKeys.IPAddress] as IPAddress;
				// This runs before the call goes down the chain so the service code reached
				// through the next sink can read the address from the call context. SetData is
				// called on every message, so a null here replaces any address left by an earlier
				// call.
				CallContext.SetData("ClientIPAddress", remote_ip_address);
				return nextSink.ProcessMessage(_sinkStack, _requestMsg, _requestHeaders, _requestStream, out _responseMsg, out _responseHeaders, out _responseStream);
			}
			else {
				// All three out parameters must be assigned before returning, even though no
				// response is produced.
				_responseMsg = null;
				_responseHeaders = null;
				_responseStream = null;
				return ServerProcessing.Complete;
			}
		}


		/// <summary>
		/// Asynchronously processes the response to a message.
		/// </summary>
		/// <param name="_sinkStack">The stack of sinks.</param>
		/// <param name="_msg">The message.</param>
		/// <param name="_headers">The headers.</param>
		/// <param name="_stream">The stream.</param>
		public void AsyncProcessResponse(
			IServerResponseChannelSinkStack _sinkStack,
			object _state,
			IMessage _msg,
			ITransportHeaders _headers,
			Stream _stream)
		{
			// This sink does no work on the response, so it only hands it on to the sink stack for
			// the sinks above it.
			_sinkStack.AsyncProcessResponse(_msg, _headers, _stream);
		}
	}
}
