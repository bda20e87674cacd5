/*
 * Answers three broker requests about OverDrive: whether it is supported, what its status is, and
 * setting a new status. Each public async method awaits a private helper. The helper calls the
 * agent held in _OverDrive, serializes the agent's result into a ContractResponse, and wraps that
 * in a BrokerResponseTask already marked complete. If a helper throws, the public method logs the
 * message and returns the empty response instead of a faulted task.
 */
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Runtime.Remoting.Contexts;
using System.Threading;
using System.Threading.Tasks;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
	class OverDriveRequestResponder
	{
		/// <summary>
		/// Set once in the constructor; all three request kinds call into this same agent object.
		/// </summary>
		private OverDriveAgent _OverDrive;
		public OverDriveRequestResponder()
		{
			_OverDrive = OverDriveAgent.GetInstance();
		}
		/// <summary>
		/// Fallback returned by every catch block: complete at 100 percent with empty Data and
		/// DataType, and with no ContractVersion set.
		/// </summary>
		public BrokerResponseTask GetEmptyResponse()
		{
			return new BrokerResponseTask
			{
				ContractResponse = new ContractResponse
				{
					Response = new ResponseData
					{
						Data = string.Empty,
						DataType = string.Empty
					}
				},
				PercentageComplete = 100,
				IsComplete = true,
				KeepAliveMinutes = int.MaxValue
			};
		}
		public async Task<BrokerResponseTask> IsSupportOverDriveAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
		{
			BrokerResponseTask resp = null;
			try
			{
				// The helper runs synchronously and returns Task.FromResult, so errors from the
				// agent or serializer are thrown during this call and land in the catch below.
				resp = await GetAndReplyWithIsSupportOverDriveAsync(request);
			}
			catch (Exception e)
			{
				// Only the exception message is logged, not its type or stack trace.
				Logger.Log(Logger.LogSeverity.Error, e.Message);
				resp = GetEmptyResponse();
			}

			return resp;
		}
		private Task<BrokerResponseTask> GetAndReplyWithIsSupportOverDriveAsync(ContractRequest request)
		{
			ContractResponse contractResponse = null;
			string text = Serializer.Serialize(_OverDrive.IsSupportOverDrive());

			contractResponse = new ContractResponse()
			{
				ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
				Response = new ResponseData() { Data = text, DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeCapabilityResponse }
			};
			return Task.FromResult<BrokerResponseTask>(new BrokerResponseTask()
			{
				IsComplete = true,
				PercentageComplete = 100,
				ContractResponse = contractResponse,
				KeepAliveMinutes = int.MaxValue
			});
		}

		public async Task<BrokerResponseTask> OverDriveGetStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
		{
			BrokerResponseTask resp = null;
			try
			{
				resp = await GetAndReplyWithOverDriveGetStatusAsync(request);
			}
			catch (Exception e)
			{
				Logger.Log(Logger.LogSeverity.Error, e.Message);
				resp = GetEmptyResponse();
			}

			return resp;
		}

		private Task<BrokerResponseTask> GetAndReplyWithOverDriveGetStatusAsync(ContractRequest request)
		{
			ContractResponse contractResponse = null;
			string text = Serializer.Serialize(_OverDrive.GetOverDriveStatus());

			contractResponse = new ContractResponse()
			{
				ContractVersion = Contracts.OverDrive.ContractConstants.Get.ContractVersion,
				Response = new ResponseData() { Data = text, DataType = Contracts.OverDrive.ContractConstants.Get.DataTypeOverDriveStatus }
			};
			return Task.FromResult<BrokerResponseTask>(new BrokerResponseTask()
			{
				IsComplete = true,
				PercentageComplete = 100,
				ContractResponse = contractResponse,
				KeepAliveMinutes = int.MaxValue
			});
		}

		public async Task<BrokerResponseTask> OverDriveSetStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
		{
			BrokerResponseTask resp = null;
			try
			{
				resp = await GetAndReplyWithOverDriveSetStatusAsync(request);
			}
			catch (Exception e)
			{
				Logger.Log(Logger.LogSeverity.Error, e.Message);
				resp = GetEmptyResponse();
			}

			return resp;
		}

		private Task<BrokerResponseTask> GetAndReplyWithOverDriveSetStatusAsync(ContractRequest request)
		{
			ContractResponse contractResponse = null;

			Contracts.OverDrive.OverDriveStatus overDriveStatus = null;

			// Parameter must hold a serialized OverDriveStatus. If it can't be read, the exception
			// is thrown here, before the agent is called, and the caller returns the empty
			// response.
			overDriveStatus = Serializer.Deserialize<Contracts.OverDrive.OverDriveStatus>(request.Command.Parameter);

			string text = Serializer.Serialize( _OverDrive.SetOverDriveStatus(overDriveStatus));

			contractResponse = new ContractResponse()
			{
				ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
				Response = new ResponseData() { Data = text, DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeGamingZoneCommonResponse }
			};
			return Task.FromResult<BrokerResponseTask>(new BrokerResponseTask()
			{
				IsComplete = true,
				PercentageComplete = 100,
				ContractResponse = contractResponse,
				KeepAliveMinutes = int.MaxValue
			});
		}

	}
}
