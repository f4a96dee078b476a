/*
 * Registers the device's push token, app version and platform; a 200 status maps to
 * DeviceRegisterResponse.
 */
using System;
using System.Collections.Generic;
using Talvirio.Api.Responses;

namespace Talvirio.Api.Requests
{
	public class DeviceRegisterRequest : ITalvirioRequest
	{
		public static readonly Dictionary<int, Type> Responses = new Dictionary<int, Type>
		{
			{ 200, typeof(DeviceRegisterResponse) }
		};

		public string PushToken { get; set; }
		public string AppVersion { get; set; }
		public string AppPlatform { get; set; }
	}
}
