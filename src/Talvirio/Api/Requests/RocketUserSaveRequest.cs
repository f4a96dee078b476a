/*
 * Saves game data as a string, with a migrated flag and a session identifier; a 200 status maps to
 * RocketUserSaveResponse.
 */
using System;
using System.Collections.Generic;
using Talvirio.Api.Responses;

namespace Talvirio.Api.Requests
{
	public class RocketUserSaveRequest : ITalvirioRequest
	{
		public static readonly Dictionary<int, Type> Responses = new Dictionary<int, Type>
		{
			{ 200, typeof(RocketUserSaveResponse) }
		};

		public string GameData { get; set; }
		public bool Migrated { get; set; }
		public string SessionIdentifier { get; set; }
	}
}
