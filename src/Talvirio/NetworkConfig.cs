/*
 * Fetches the network config, waits for network authentication, then turns each experiment
 * definition into an integer variant that is cached and looked up by name. LoadConfig or
 * ReloadConfig sets ConfigState to Initializing and sends the request. OnSuccess starts the
 * InitializeConfig coroutine, which builds Experiments, records the file version and only then
 * sets Initialized. InitFromCache restores variants from an earlier run without a request. Errors
 * reset the state to Uninitialized, timeouts retry at once, and an unrecognized response sets
 * Invalid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Talvirio.Api;
using Talvirio.Api.Responses;
using UnityEngine;

namespace Talvirio
{
	public static class NetworkConfig
	{
		public enum State
		{
			Uninitialized,
			Initializing,
			Initialized,
			Invalid
		}

		public static State						ConfigState		{ get; private set; }
		public static NetworkExperiments		Experiments		{ get; private set; }
		
		private static Action<ITalvirioResponse>	OnLoadSuccess	= null;
		private static Action<ErrorResponse>	OnLoadError		= null;
		private static Action<ErrorResponse>	OnLoadTimeout	= null;
		
		private static Action<ITalvirioResponse>	OnReloadSuccess	= null;
		private static Action<ErrorResponse>	OnReloadError	= null;
		private static Action<ErrorResponse>	OnReloadTimeout	= null;

		public static void InitFromCache()
		{
			// With nothing cached, Experiments stays a default struct with null m_values, so
			// GetVariant returns 0 and ExperimentNames is empty.
			if (TalvirioCore.Cache.Data.NetworkExperiments != null)
			{
				Experiments = new NetworkExperiments(TalvirioCore.Cache.Data.NetworkExperiments);
			}
		}

		public static void LoadConfig()
		{
			// Calls made while a request is in flight, or after success or Invalid, do nothing.
			if (ConfigState != State.Uninitialized)
			{
				return;
			}

			ConfigState = State.Initializing;
			
			TalvirioCore.Log("Loading Config");
			TalvirioCore.Api.GetNetworkConfig(new TalvirioHandler(OnSuccess, OnError, OnTimeout));
		}

		public static void ReloadConfig()
		{
			// Unlike LoadConfig, this proceeds from Initializing and Invalid too, so it can send a
			// second request while one is pending.
			if (ConfigState == State.Initialized)
			{
				return;
			}
			
			ConfigState = State.Initializing;
			
			TalvirioCore.Log("Reloading Config");
			TalvirioCore.Api.GetNetworkConfig(new TalvirioHandler(OnSuccess, OnError, OnTimeout));
		}

		private static void OnTimeout(ErrorResponse obj)
		{
			// The reset must come first because LoadConfig returns early from any other state.
			ConfigState = State.Uninitialized;
			TalvirioCore.Log("Load timed out, retrying...");
			// Reinvoke.
			LoadConfig();
		}

		private static void OnError(ErrorResponse obj)
		{
			// An error does not retry automatically; the Uninitialized state lets a later
			// LoadConfig call try again.
			ConfigState = State.Uninitialized;
			Debug.LogError(obj.Code + " " + obj.Error);
		}

		private static void OnSuccess(ITalvirioResponse obj)
		{
			if (!(obj is NetworkConfigResponse))
			{
				Debug.LogError("Unrecognized response to GetCrossGameConfig: " + obj.GetType());
				ConfigState = State.Invalid;
				return;
			}

			// Parsing runs as a coroutine so it can wait across frames for authentication.
			UnityRunner.Instance.StartCoroutine(InitializeConfig(obj as NetworkConfigResponse));
		}

		/// <summary>
		/// This is a coroutine so that we can wait for the network to be authenticated before attempting to
		/// create network experiment variants on the client. We have seen the rocketid be uninitialized.
		/// </summary>
		private static IEnumerator InitializeConfig(NetworkConfigResponse networkConfigResponse)
		{
			TalvirioCore.Log("Intiializing network experiments");

			// The counter rises by one per wait, so the backoff is computed from 1, then 2, then
			// 3, and so on. The loop has no attempt limit.
			int retries = 0;
			while (RocketNetwork.AuthenticationState != RocketNetwork.State.Authenticated)
			{
				TalvirioCore.Log("Waiting for RocketNetwork authentication");
				int delayTimeInSeconds;
				retries = delayTimeInSeconds = retries + 1;
				yield return new WaitForSeconds((float) TalvirioCore.CalculateExponentialBackoff(delayTimeInSeconds, int.MaxValue));
			}
			
			TalvirioCore.Log("Parsing network experiments");
			Experiments = new NetworkExperiments(RocketNetwork.Id, networkConfigResponse);
			
			// Initialized is set last, so the state reports Initialized only once Experiments and
			// the cache are populated.
			TalvirioCore.Cache.UpdateConfigVersion(networkConfigResponse.FileVersion);
			ConfigState = State.Initialized;
		}
	}
	
	public struct NetworkExperiments
	{
		/// <summary>
		/// Maps experiment names to variants. It is null in a default-constructed struct, which
		/// every reader checks for.
		/// </summary>
		private readonly Dictionary<string, int> m_values;

		/// <summary>
		/// Calculates the per-experiment bucket for the current working rocket id. Combines user experiments
		/// and platform experiments.
		/// </summary>
		/// <param name="rocketId"></param>
		/// <param name="response"></param>
		public NetworkExperiments(string rocketId, NetworkConfigResponse response)
		{
			// Combine arrays.
			var allExperiments = new Dictionary<string, NetworkConfigResponse.NetworkExperiment>();
			if (response.Experiments != null)
			{
				foreach (var experiment in response.Experiments)
				{
					allExperiments[experiment.Name] = experiment;
				}
			}

			if (response.PlatformExperiments != null)
			{
				foreach (var experiment in response.PlatformExperiments)
				{
					// Platform experiments are added second, so one sharing a name with a user
					// experiment replaces it.
					allExperiments[experiment.Name] = experiment;
				}
			}

			this.m_values = new Dictionary<string, int> {};
			
			foreach (var kvp in allExperiments)
			{
				m_values[kvp.Key] = CalculateVariant(rocketId, kvp.Value);
				TalvirioCore.Log("Experiment: " + kvp.Key + " value: " + m_values[kvp.Key]);
			}

			// This cached map is what InitFromCache later passes to the copying constructor.
			TalvirioCore.Cache.UpdateExperiments(m_values);
		}

		public NetworkExperiments(Dictionary<string, int> networkExperiments)
		{
			m_values = new Dictionary<string, int>(networkExperiments);
		}
		
		public int GetVariant(string experiment)
		{
			if (m_values != null && m_values.ContainsKey(experiment))
			{
				return m_values[experiment];
			}

			// Unknown names get 0, the same value excluded or filtered-out experiments receive.
			return 0;
		}

		public List<string> ExperimentNames
		{
			get { return m_values != null ? m_values.Keys.ToList() : new List<string>(); }
		}
		
		private static int CalculateVariant(string rocketId, NetworkConfigResponse.NetworkExperiment experiment)
		{
			// A non-empty whitelist takes precedence, and the blacklist is ignored. An app absent
			// from the whitelist gets 0.
			if (experiment.WhiteList != null && experiment.WhiteList.Length > 0)
			{
				if (Radical.IndexOf(experiment.WhiteList, TalvirioCore.Config.AppId) < 0)
				{
					return 0;
				}
			}
			else if (experiment.BlackList != null
				&& experiment.BlackList.Length > 0
				&& Radical.IndexOf(experiment.BlackList, TalvirioCore.Config.AppId) >= 0)
			{
				return 0;
			}
			
			// Fixed experiments give every eligible user the same configured Value.
			if (experiment.Type == NetworkConfigResponse.NetworkExperiment.ExperimentType.Fixed)
			{
				return experiment.Value;
			}

			// The hashed input depends only on the id, the name and any salt, so a user keeps the
			// same variant. For example, "r1" plus "exp" plus "s" gives "r1exps".
			var interactionString = new System.Text.StringBuilder(rocketId);
			interactionString.Append(experiment.Name);
			if (!string.IsNullOrEmpty(experiment.Salt))
			{
				interactionString.Append(experiment.Salt);
			}

			return (int) Util.ModBytes(Util.HashString(interactionString.ToString()), (uint) experiment.Value);
		}
	}
}
