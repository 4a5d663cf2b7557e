using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Tekla.DataSharing.DataTransfer;
using Tekla.DataSharing.Upload;
using Tekla.DataSharing.Download;
using Tekla.Technology.Messaging;
using Tekla.DataSharing.Facade.Shims;
using Tekla.DataSharing.DataTransfer.Queries.Data;
using Tekla.DataSharing.DataTransfer.Queries.Authentication;
using Tekla.DataSharing.DataTransfer.Queries.Authorization;
using Tekla.DataSharing.DataTransfer.Queries.DataVersion;
using Tekla.DataSharing.DataTransfer.Queries.DataExplorer;
using Tekla.DataSharing.DataTransfer.Queries.Test;
using System.Runtime.ExceptionServices;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// The DataSharingFacade class is the interface to sharing data between client applications.
    /// </summary>
#pragma warning disable CS1591
    public sealed partial class DataSharingFacade : FeatureFacadeBase, IAuthentication, IAuthorization, IDataExplorer, IDataSharing, ITestApplication
    {
        #region transfer API

        public async Task<IDownloadResult> DownloadChangePacketContentsAsync(Guid downloadId, Guid dataId, Guid baselineDataVersionId, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null)
        {
            using (ActivityManager.CurrentActivity.StartScope("DownloadChangePacketContentsAsync"))
            {
                // The id-based and number-based overloads differ only in the command constant.
                // That constant is what the activity log records as the command name.
                return await DownloadChangePacketContents(Commands.REQUEST_DOWNLOAD_CHANGE_PACKET_CONTENTS, downloadId, dataId, baselineDataVersionId, downloadFolder, packetDownloadedCallback, progress, cancellationToken, userObject);
            }
        }

        public async Task<IDownloadResult> DownloadChangePacketContentsAsync(Guid downloadId, Guid dataId, int baselineDataVersionNumber, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null)
        {
            using (ActivityManager.CurrentActivity.StartScope("DownloadChangePacketContentsAsync"))
            {
                return await DownloadChangePacketContents(Commands.REQUEST_DOWNLOAD_CHANGE_PACKET_CONTENTS_WITH_NUMBERS, downloadId, dataId, baselineDataVersionNumber, downloadFolder, packetDownloadedCallback, progress, cancellationToken, userObject);
            }
        }

        public async Task<IDownloadResult> DownloadDataPacketContentsAsync(Guid downloadId, Guid dataId, Guid targetDataVersionId, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null)
        {
            using (ActivityManager.CurrentActivity.StartScope("DownloadDataPacketContentsAsync"))
            {
                return await DownloadDataPacketContents(Commands.REQUEST_DOWNLOAD_DATA_PACKET_CONTENTS, downloadId, dataId, targetDataVersionId, downloadFolder, packetDownloadedCallback, progress, cancellationToken, userObject);
            }
        }

        public async Task<IDownloadResult> DownloadDataPacketContentsAsync(Guid downloadId, Guid dataId, int targetDataVersionNumber, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null)
        {
            using (ActivityManager.CurrentActivity.StartScope("DownloadDataPacketContentsAsync"))
            {
                return await DownloadDataPacketContents(Commands.REQUEST_DOWNLOAD_DATA_PACKET_CONTENTS_WITH_NUMBERS, downloadId, dataId, targetDataVersionNumber, downloadFolder, packetDownloadedCallback, progress, cancellationToken, userObject);
            }
        }

        /// <summary>
        /// With no target version, the latest data version is downloaded. That path is the only one
        /// here that can choose a change packet.
        /// </summary>
        public async Task<IDownloadResult> DownloadDataPacketContentsAsync(Guid downloadId, Guid dataId, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null)
        {
            using (ActivityManager.CurrentActivity.StartScope("DownloadDataPacketContentsAsync"))
            {
                return await DownloadDataPacketContents(Commands.REQUEST_DOWNLOAD_DATA_PACKET_CONTENTS_FOR_DATA, downloadId, dataId, downloadFolder, packetDownloadedCallback, progress, cancellationToken, userObject);
            }
        }
        #endregion


        #region data transfer API

        public async Task<IResult> SubscribeDataVersionEventsAsync(Guid dataId, Action<IDataVersionNotification> dataVersionEventCallback)
        {
            using (ActivityManager.CurrentActivity.StartScope("SubscribeDataVersionEvents"))
            {
                // The subscribe, unsubscribe and start-test calls check authentication first and
                // then check for a connection. The other private helpers shown here only check the
                // connection.
                if (Authenticated == false)
                {
                    throw new InvalidOperationException("Not authenticated");
                }

                // The field is read once into a local, so a concurrent disconnect cannot change
                // the connection between the null check and its use.
                var connection = _dataConnection;
                if (connection == null)
                {
                    throw new InvalidOperationException("Not connected");
                }

                ActivityManager.CurrentActivity.CommandName = "SubscribeDataVersionEvents";
                var subscribeQuery = new Tekla.DataSharing.DataTransfer.Queries.Notifications.SubscribeDataVersionEventsQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), dataId);
                // The callback receives every event pushed for this subscription for as long as it
                // lasts, not just one reply. An empty or null subscription id is treated as a
                // failed subscribe.
                var subscriptionId = await connection.QueryAsync(subscribeQuery, subscribeResponse =>
                {
                    ActivityManager.CurrentActivity.AddEvent("CallbackExecution");
                    dataVersionEventCallback(subscribeResponse);
                });

                var result = string.IsNullOrEmpty(subscriptionId)
                        ? InternalErrorResult(subscribeQuery)
                        : OkResult(subscribeQuery);

                return result as IResult;
            }
        }

        public async Task<IResult> UnsubscribeDataVersionEventsAsync(Guid dataId)
        {
            using (ActivityManager.CurrentActivity.StartScope("UnsubscribeDataVersionEventsAsync"))
            {
                if (Authenticated == false)
                {
                    throw new InvalidOperationException("Not authenticated");
                }

                var connection = _dataConnection;
                if (connection == null)
                {
                    throw new InvalidOperationException("Not connected");
                }

                ActivityManager.CurrentActivity.CommandName = "UnsubscribeDataVersionEventsAsync";
                var unsubscribeQuery = new Tekla.DataSharing.DataTransfer.Queries.Notifications.UnsubscribeDataVersionEventsQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), dataId);
                var subscriptionId = await connection.QueryAsync(unsubscribeQuery, unsubscribeResponse =>
                {
                    ActivityManager.CurrentActivity.AddEvent("CallbackExecution");
                });

                // On success, the id returned by the unsubscribe query is passed into the result.
                var result = string.IsNullOrEmpty(subscriptionId)
                        ? InternalErrorResult(unsubscribeQuery)
                        : UnsubscribedResult(subscriptionId, unsubscribeQuery);

                return result as IResult;
            }
        }

        public async Task<IStartTestResult> StartTestAsync(Guid testId, string testName, TimeSpan testDuration, TimeSpan testSleep)
        {
            using (ActivityManager.CurrentActivity.StartScope("StartTestAsync"))
            {
                if (Authenticated == false)
                {
                    throw new InvalidOperationException("Not authenticated");
                }

                var connection = _dataConnection;
                if (connection == null)
                {
                    throw new InvalidOperationException("Not connected");
                }

                ActivityManager.CurrentActivity.CommandName = "StartTestAsync";
                var startTestQuery = new Tekla.DataSharing.DataTransfer.Queries.Test.StartTestQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), testId, testName, testDuration, testSleep);
                var result = await connection.QueryAsync(startTestQuery);

                // Success here only means that some response arrived. Its content is not
                // inspected. MessageId is the caller's test id and not the id of the query.
                return new StartTestResult { Success = result != null, MessageId = testId, TestName = testName };
            }
        }

        private async Task<IUploadResult> UploadFullData(string command, Guid uploadId, IData data, IDataVersion dataVersion, bool useDataLocking, string inputPath, IDictionary<string, string> newContentBaselines, IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            var startTime = ExecutionStatistics.PrepareNew();

            ActivityManager.CurrentActivity.CommandName = command;
            ActivityManager.CurrentActivity.AddEvent("CreateData");

            var connection = _dataConnection;
            // A change packet is requested only when the version has files and the caller supplied
            // no new content baselines.
            var changePacketRequired = dataVersion.Content.Files.Count > 0 && newContentBaselines == null;
            // A full packet is always requested unless FullPacketOnCompletedOnly is set. When it
            // is set, an incomplete data version gets no full packet.
            var fullPacketRequired = (!FullPacketOnCompletedOnly) || (dataVersion.DataVersionType != DataVersionType.IncompleteDataVersion);
            byte[] createDataResponse;
            var createDataQuery = CreateCreateDataQuery(data, dataVersion, fullPacketRequired, changePacketRequired, inputPath);

            // Upload progress and the upload activity are used only when a progress sink exists
            // and there is something to send, meaning files or an input path. Every other case
            // goes through the plain query with a null progress callback.
            if ((progress != null) && ((dataVersion.Content.Files.Count > 0) || !String.IsNullOrEmpty(inputPath)))
            {
                ActivityManager.CurrentActivity.AddEvent("CreateDataWithUpload");
                using (ActivityManager.CurrentActivity.StartUploadActivity(createDataQuery.TotalDataFileSize))
                {
                    createDataResponse = await connection.QueryAsync(createDataQuery, progress.ReportProgress, cancellationToken);
                }
            }
            else
            {
                ActivityManager.CurrentActivity.AddEvent("CreateDataWithoutUpload");
                createDataResponse = await connection.QueryAsync(createDataQuery, null, cancellationToken);
            }

            // A null response counts as a failure only when there was file content. With a total
            // file size of zero, a null response still returns OkResult.
            if ((createDataQuery.TotalDataFileSize > 0) && createDataResponse == null)
            {
                ExecutionStatistics.AddOperationToExistingStatistics(startTime);

                return FailedBy(createDataQuery)("Failed to upload data content");
            }

            ActivityManager.CurrentActivity.AddEvent("CreateDataDone");

            ExecutionStatistics.AddOperationToExistingStatistics(startTime);

            return OkResult(createDataQuery);
        }

        private void CheckDataTags(IData data)
        {
            // These keys are kept for data metadata. Any tag that uses one of them is rejected
            // with an ArgumentException before anything is sent. The match is case-sensitive.
            string[] ReservedMetadataTags = { "DataType", "Name", "Description" };

            foreach (var tag in data.Tags)
            {
                if (ReservedMetadataTags.Contains(tag.Key))
                {
                    throw new ArgumentException(tag.Key + " is a reserved key type and cannot be used.");
                }
            }
        }

        private void CheckDataVersionTags(IDataVersion dataVersion)
        {
            // Only "Description" is reserved on a data version. The same exact, case-sensitive
            // match applies.
            string[] ReservedMetadataTags = { "Description" };

            foreach (var tag in dataVersion.Tags)
            {
                if (ReservedMetadataTags.Contains(tag.Key))
                {
                    throw new ArgumentException(tag.Key + " is a reserved key type and cannot be used.");
                }
            }
        }

        private async Task<IUploadResult> UploadDataVersionWithFullPacket(string command, Guid uploadId, IDataVersion dataVersion, Guid previousDataVersionId, bool useDataLocking, string inputPath, IDictionary<string, string> newContentBaselines, IDictionary<string, string> oldContentBaselines, IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            var startTime = ExecutionStatistics.PrepareNew();

            ActivityManager.CurrentActivity.CommandName = command + "_FullPacket";
            ActivityManager.CurrentActivity.AddEvent("UploadDataVersionWithFullPacket");

            var connection = _dataConnection;
            var changePacketRequired = dataVersion.Content.Files.Count > 0 && newContentBaselines == null;
            var fullPacketRequired = (!FullPacketOnCompletedOnly) || (dataVersion.DataVersionType != DataVersionType.IncompleteDataVersion);

            byte[] result;
            // In this variant the full-packet flag goes into the first boolean slot. The
            // change-packet variant below passes the same value in the second slot, so the order
            // of these two arguments decides which packet kind is built.
            var createDataVersionQuery = CreateCreateDataVersionQuery(dataVersion, previousDataVersionId, fullPacketRequired, false, changePacketRequired, inputPath);

            if ((progress != null) && ((dataVersion.Content.Files.Count > 0) || !String.IsNullOrEmpty(inputPath)))
            {
                ActivityManager.CurrentActivity.AddEvent("CreateDataVersionWithUpload");
                using (ActivityManager.CurrentActivity.StartUploadActivity(createDataVersionQuery.TotalDataFileSize))
                {
                    result = await connection.QueryAsync(createDataVersionQuery, progress.ReportProgress, cancellationToken);
                }
            }
            else
            {
                ActivityManager.CurrentActivity.AddEvent("CreateDataVersionWithoutUpload");
                result = await connection.QueryAsync(createDataVersionQuery, null, cancellationToken);
            }

            if ((createDataVersionQuery.TotalDataFileSize > 0) && result == null)
            {
                ExecutionStatistics.AddOperationToExistingStatistics(startTime);

                return FailedBy(createDataVersionQuery)("Failed to upload data version content");
            }

            ActivityManager.CurrentActivity.AddEvent("CreateDataVersionDone");

            ExecutionStatistics.AddOperationToExistingStatistics(startTime);

            return OkResult(createDataVersionQuery);
        }

        private async Task<IUploadResult> UploadDataVersionWithChangePacket(string command, Guid uploadId, IDataVersion dataVersion, Guid previousDataVersionId, bool useDataLocking, string inputPath, IDictionary<string, string> newContentBaselines, IDictionary<string, string> oldContentBaselines, IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            var startTime = ExecutionStatistics.PrepareNew();

            ActivityManager.CurrentActivity.CommandName = command + "_ChangePacket";
            ActivityManager.CurrentActivity.AddEvent("UploadDataVersionWithChangePacket");

            var connection = _dataConnection;
            var changePacketRequired = dataVersion.Content.Files.Count > 0 && newContentBaselines == null;
            var fullPacketRequired = (!FullPacketOnCompletedOnly) || (dataVersion.DataVersionType != DataVersionType.IncompleteDataVersion);
            byte[] result;

            // Here fullPacketRequired is passed in the second boolean slot and false in the first,
            // which is the mirror of UploadDataVersionWithFullPacket.
            var createDataVersionQuery = CreateCreateDataVersionQuery(dataVersion, previousDataVersionId, false, fullPacketRequired, changePacketRequired, inputPath);

            if ((progress != null) && ((dataVersion.Content.Files.Count > 0) || !String.IsNullOrEmpty(inputPath)))
            {
                ActivityManager.CurrentActivity.AddEvent("CreateDataVersionWithUpload");
                using (ActivityManager.CurrentActivity.StartUploadActivity(createDataVersionQuery.TotalDataFileSize))
                {
                    result = await connection.QueryAsync(createDataVersionQuery, progress.ReportProgress, cancellationToken);
                }
            }
            else
            {
                ActivityManager.CurrentActivity.AddEvent("CreateDataVersionWithoutUpload");
                result = await connection.QueryAsync(createDataVersionQuery, null, cancellationToken);
            }

            if ((createDataVersionQuery.TotalDataFileSize > 0) && result == null)
            {
                ExecutionStatistics.AddOperationToExistingStatistics(startTime);

                ActivityManager.CurrentActivity.AddEvent("FullPacketFailedUploadAborted");

                return FailedBy(createDataVersionQuery)("Failed to upload data version content");
            }

            ActivityManager.CurrentActivity.AddEvent("FullPacketUploadSuccessful");

            ExecutionStatistics.AddOperationToExistingStatistics(startTime);

            return OkResult(createDataVersionQuery);
        }

        private async Task<IUploadResult> UploadFullPacketToVersion(string command, Guid uploadId, Guid dataId, Guid dataVersionId, bool useDataLocking, string inputPath, IDictionary<string, string> newContentBaselines, IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            var startTime = ExecutionStatistics.PrepareNew();

            ActivityManager.CurrentActivity.CommandName = command;
            ActivityManager.CurrentActivity.AddEvent("UploadData");

            var connection = _dataConnection;

            // Adding a full packet to an existing version always requests the full packet and
            // never a change packet. It passes no version object and an empty previous version id.
            var fullPacketRequired = true;
            var changePacketRequired = false;
            var createDataVersionQuery = CreateCreateDataVersionQuery(dataId, null, Guid.Empty, fullPacketRequired, changePacketRequired, inputPath);

            byte[] result;
            // Unlike the other upload paths, this one decides whether to report progress from the
            // query's total file size, because it has no version object whose files could be
            // counted.
            if ((progress != null) && ((createDataVersionQuery.TotalDataFileSize > 0) || !String.IsNullOrEmpty(inputPath)))
            {
                ActivityManager.CurrentActivity.AddEvent("CreateDataVersionWithUpload");
                using (ActivityManager.CurrentActivity.StartUploadActivity(createDataVersionQuery.TotalDataFileSize))
                {
                    result = await connection.QueryAsync(createDataVersionQuery, progress.ReportProgress, cancellationToken);
                }
            }
            else
            {
                ActivityManager.CurrentActivity.AddEvent("CreateDataVersionWithoutUpload");
                result = await connection.QueryAsync(createDataVersionQuery, null, cancellationToken);
            }

            if (createDataVersionQuery.TotalDataFileSize > 0 && result == null)
            {
                ExecutionStatistics.AddOperationToExistingStatistics(startTime);

                return FailedBy(createDataVersionQuery)("Failed to upload data content");
            }

            ActivityManager.CurrentActivity.AddEvent("CreateDataVersionDone");

            ExecutionStatistics.AddOperationToExistingStatistics(startTime);

            return OkResult(createDataVersionQuery);
        }

        #endregion

        #region test application API

        private async Task<ITestResult> SendTestMessage(string command, string testMessage, CancellationToken cancellationToken)
        {
            var connection = _dataConnection;
            if (connection == null)
            {
                throw new InvalidOperationException("Not connected");
            }

            ActivityManager.CurrentActivity.CommandName = command;
            ActivityManager.CurrentActivity.AddEvent("SendTestMessage");
            var testMessageQuery = new Tekla.DataSharing.DataTransfer.Queries.Test.TestMessageQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), testMessage);
            var response = await connection.QueryAsync(testMessageQuery);

            // If the response is not an ITestResult, the as-cast returns null rather than
            // throwing.
            return response as ITestResult;
        }

        private async Task<IResult> SendStatusInfo(string command, string statusMessage, CancellationToken cancellationToken)
        {
            var connection = _dataConnection;
            if (connection == null)
            {
                throw new InvalidOperationException("Not connected");
            }

            ActivityManager.CurrentActivity.CommandName = command;
            ActivityManager.CurrentActivity.AddEvent("SendStatusInfo");
            var testStatusInfoQuery = new Tekla.DataSharing.DataTransfer.Queries.Test.TestStatusInfoQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), statusMessage);
            var response = await connection.QueryAsync(testStatusInfoQuery);

            return response as IResult;
        }

        #endregion

        #region data API

        private async Task<IDataResult> GetData(string command, Guid dataId, CancellationToken cancellationToken)
        {
            var connection = _dataConnection;
            if (connection == null)
            {
                throw new InvalidOperationException("Not connected");
            }

            ActivityManager.CurrentActivity.CommandName = command;
            ActivityManager.CurrentActivity.AddEvent("GetData");
            var getDataQuery = new Tekla.DataSharing.DataTransfer.Queries.Data.GetDataQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), dataId);
            var response = await connection.QueryAsync(getDataQuery);

            // The query's own id overwrites any message id set while the response was converted.
            var result = DataFromResponse(response);
            result.MessageId = getDataQuery.Id;
            return result;
        }

        private async Task<IDataListResult> ListData(string command, string dataType, string tagFilter, int skip, int take, CancellationToken cancellationToken)
        {
            var connection = _dataConnection;
            if (connection == null)
            {
                throw new InvalidOperationException("Not connected");
            }

            ActivityManager.CurrentActivity.CommandName = command;
            ActivityManager.CurrentActivity.AddEvent("ListData");
            var listDataQuery = new Tekla.DataSharing.DataTransfer.Queries.Data.ListDataQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), skip, take, tagFilter, dataType);
            var response = await connection.QueryAsync(listDataQuery);

            var result = ListFromResponse(response);
            result.MessageId = listDataQuery.Id;
            return result;
        }


        private async Task<IDataResult> UpdateData(string command, IData data, CancellationToken cancellationToken)
        {
            var connection = _dataConnection;
            if (connection == null)
            {
                throw new InvalidOperationException("Not connected");
            }

            ActivityManager.CurrentActivity.CommandName = command;
            ActivityManager.CurrentActivity.AddEvent("UpdateData");
            var updateDataQuery = CreateUpdateDataQuery(data);
            var response = await connection.QueryAsync(updateDataQuery);

            // The scratch DataResult passed here is only filled in by QuerySucceeded and is then
            // discarded. On failure the raw response is returned cast to IDataResult, and that
            // cast can yield null.
            if (QuerySucceeded(updateDataQuery, response, new DataResult(new Tekla.DataSharing.DataTransfer.Queries.Data.GetDataQuery.Response())) == false)
            {
                return response as IDataResult;
            }

            // On success the data is read again, so the caller gets the server's current state
            // rather than the echo from the update. This costs a second query, which has its own
            // message id.
            return await GetData(command, data.DataId, cancellationToken);
        }

        private bool QuerySucceeded(IQuery query, IQueryResult queryResult, IResult result)
        {
            // The message id is always stamped onto the result. The result is marked failed only
            // when a response exists and reports failure. A null response counts as success here.
            result.MessageId = query.Id;

            if ((queryResult != null) && !queryResult.Success)
            {
                result.Success = false;
                result.ErrorMessage = CreateResultErrorMessage(queryResult);
                result.ErrorCode = CreateResultErrorCode(queryResult);
                return false;
            }
            else
            {
                return true;
            }
        }

        private async Task<IDataResult> DeleteData(string command, Guid dataId, CancellationToken cancellationToken)
        {
            var connection = _dataConnection;
            if (connection == null)
            {
                throw new InvalidOperationException("Not connected");
            }

            ActivityManager.CurrentActivity.CommandName = command;
            var deleteDataQuery = new Tekla.DataSharing.DataTransfer.Queries.Data.DeleteDataQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), dataId);

            ActivityManager.CurrentActivity.AddEvent("DeleteData");
            var response = await connection.QueryAsync(deleteDataQuery);

            // A missing response and a failed response are reported differently. The first becomes
            // an internal error and the second a failed result built from the response. Both are
            // tagged with the DELETE_DATA command rather than the command passed in.
            if (response == null)
            {
                return GetDataInternalErrorResult(Commands.DELETE_DATA, deleteDataQuery);
            }

            if (response.Success == false)
            {
                return GetDataFailedResult(Commands.DELETE_DATA, deleteDataQuery, response);
            }

            return new DataResult(response as Tekla.DataSharing.DataTransfer.Queries.Data.DeleteDataQuery.Response);
        }

        #endregion

        #region data version API

        private async Task<IDataVersionListResult> ListDataVersions(string command, Guid dataId, Guid baselineDataVersionId, Guid targetDataVersionId, CancellationToken cancellationToken)
        {
            var connection = _dataConnection;
            if (connection == null)
            {
                throw new InvalidOperationException("Not connected");
            }

            ActivityManager.CurrentActivity.CommandName = command;
            ActivityManager.CurrentActivity.AddEvent("ListDataVersions");
            // The baseline and target ids are passed as given. This method does no validation of
            // their range or order.
            var listDataVersionsQuery = new Tekla.DataSharing.DataTransfer.Queries.DataVersion.ListDataVersionsQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), dataId, baselineDataVersionId, targetDataVersionId);
            var response = await connection.QueryAsync(listDataVersionsQuery);

            var result = DataVersionListResult.CreateResult(response);
            result.MessageId = listDataVersionsQuery.Id;
            return result;
        }

        private async Task<IDataVersionListResult> ListDataVersions(string command, Guid dataId, int baselineDataVersionNumber, int targetDataVersionNumber, CancellationToken cancellationToken)
        {
            var connection = _dataConnection;
            if (connection == null)
            {
                throw new InvalidOperationException("Not connected");
            }

            ActivityManager.CurrentActivity.CommandName = command;
            ActivityManager.CurrentActivity.AddEvent("ListDataVersions");
            var listDataVersionsQuery = new Tekla.DataSharing.DataTransfer.Queries.DataVersion.ListDataVersionsQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), dataId, baselineDataVersionNumber, targetDataVersionNumber);
            var response = await connection.QueryAsync(listDataVersionsQuery);

            var result = DataVersionListResult.CreateResult(response);
            result.MessageId = listDataVersionsQuery.Id;
            return result;
        }

        private async Task<IDataVersionResult> GetDataVersion(string command, Guid dataId, Guid dataVersionId, CancellationToken cancellationToken)
        {
            var connection = _dataConnection;
            if (connection == null)
            {
                throw new InvalidOperationException("Not connected");
            }

            ActivityManager.CurrentActivity.CommandName = command;
            ActivityManager.CurrentActivity.AddEvent("GetDataVersion");
            var getDataVersionQuery = new Tekla.DataSharing.DataTransfer.Queries.DataVersion.GetDataVersionQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), dataId, dataVersionId);
            var response = await connection.QueryAsync(getDataVersionQuery);

            var result = DataVersionFromResult(response);
            result.MessageId = getDataVersionQuery.Id;
            return result;
        }
        #endregion

        #region transfer API

        private async Task<IDownloadResult> DownloadDataPacketContents(string command, Guid downloadId, Guid dataId, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            var startTime = ExecutionStatistics.PrepareNew();

            ActivityManager.CurrentActivity.CommandName = command;
            ActivityManager.CurrentActivity.AddEvent("DownloadDataPacketContents");

            var connection = _dataConnection;

            var getLatestDataVersionQuery = new Tekla.DataSharing.DataTransfer.Queries.Data.GetLatestDataVersionQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), dataId);
            Tekla.DataSharing.DataTransfer.Queries.Data.GetLatestDataVersionQuery.Response getLatestDataVersionResponse;
            if (progress != null)
            {
                ActivityManager.CurrentActivity.AddEvent("GetLatestDataVersionWithDownload");
                getLatestDataVersionResponse = await connection.QueryAsync(getLatestDataVersionQuery, progress.ReportProgress);
            }
            else
            {
                ActivityManager.CurrentActivity.AddEvent("GetLatestDataVersionWithoutDownload");
                getLatestDataVersionResponse = await connection.QueryAsync(getLatestDataVersionQuery);
            }

            // A null response means the query produced no result at all. Statistics are still
            // recorded before returning, so every early exit that reaches this point is timed.
            if (getLatestDataVersionResponse == null)
            {
                ExecutionStatistics.AddOperationToExistingStatistics(startTime);

                return FailedBy(getLatestDataVersionQuery)("Failed to update data version list");
            }

            // A "404" in the error message means the data itself no longer exists. That case is
            // reported as DataDeleted with the facade error code, and the server's own code is not
            // used.
            if (!String.IsNullOrEmpty(getLatestDataVersionResponse.ErrorMessage) && getLatestDataVersionResponse.ErrorMessage.Equals("404"))
            {
                var dataDeletedResult = new DownloadResult
                {
                    Step = DownloadStep.DataDeleted,
                    Success = false,
                    ErrorCode = FacadeErrorCodes.Base + (Int32)FacadeErrorCodes.DataDeleted,
                    ErrorMessage = "Data has been deleted"
                };

                // Unlike the null-response exit above, this return and the ObjectNotFound return
                // below skip ExecutionStatistics.AddOperationToExistingStatistics.
                return dataDeletedResult;
            }

            ActivityManager.CurrentActivity.AddEvent("CheckDataVersion");

            // A response with an empty data id is reported as ObjectNotFound, carrying the
            // server's error code and message. This check runs after the 404 check, so a deleted
            // item is reported as DataDeleted rather than as not found.
            if (getLatestDataVersionResponse.DataId.IsEmpty())
            {
                var result = new DownloadResult
                {
                    Step = DownloadStep.ObjectNotFound,
                    Success = false,
                    ErrorCode = getLatestDataVersionResponse.ErrorCode,
                    ErrorMessage = getLatestDataVersionResponse.ErrorMessage
                };

                return result;
            }

            var changePacketLink = getLatestDataVersionResponse.LocalChangePacketPath;
            var fullPacketLink = getLatestDataVersionResponse.LocalPacketPath;

            // A full packet is used when the response has no change packet link, or when change
            // packets are configured for some operation other than download. A change packet is
            // used only when a link exists and downloads are not the operation that uses change
            // packets.
            var useFullPacket = changePacketLink == null || OperationToUseChangePackets == Tekla.DataSharing.DataTransfer.Operation.Download;
            var linkOfPacket = useFullPacket ? fullPacketLink : changePacketLink;
            // The change info is passed with empty ids, zero version numbers and null paths. The
            // download from the link therefore gets no baseline to compare against.
            var changeContentInfo =
                new ChangeContentInfo
                {
                    DataId = Guid.Empty,
                    BaselineDataVersionId = Guid.Empty,
                    TargetDataVersionId = Guid.Empty,
                    BaselineDataVersionNumber = 0,
                    TargetDataVersionNumber = 0,
                    BaselineContentPath = null,
                    ContentPath = null
                };

            ActivityManager.CurrentActivity.AddEvent(useFullPacket ? "DownloadFullPacket" : "DownloadChangePacket");
            var response = await DownloadContentsFromLink(command, new DataIdContext(dataId), linkOfPacket, downloadFolder, changeContentInfo, progress, startTime, cancellationToken, userObject);
            // Only this overload passes the baseline-copied flag on to the download context. The
            // other download paths always pass null for it.
            var baselinePacketCopiedToTarget = response.BaselineCopiedToTarget;

            var contentsDownloadResponse = new DownloadResult()
            {
                Step = !useFullPacket ? DownloadStep.ChangePacketDownloaded : DownloadStep.DataPacketDownloaded,
                Success = response.Success,
                MessageId = response.MessageId,
                ErrorCode = response.ErrorCode,
                ErrorMessage = response.ErrorMessage,
                ContentsDownloadResponse = response,
                DataPackageId = getLatestDataVersionResponse.DataId
            };

            ActivityManager.CurrentActivity.AddEvent("ReportResult");

            ExecutionStatistics.AddOperationToExistingStatistics(startTime);

            // The callback runs synchronously on this path before the result is returned, and it
            // receives the same DownloadResult object that the caller gets. It is called even when
            // the download did not succeed, so the callback has to check Success itself.
            var downloadContext = new DownloadDataContext(_dataConnection, downloadId, dataId, changePacketLink, fullPacketLink, downloadFolder, contentsDownloadResponse, new PathContext(response.ContentPath, response.BaselineContentPath), new ReferencedContentBaselines(), packetDownloadedCallback, progress, userObject, baselinePacketCopiedToTarget);
            // This call is not null-checked, so a null packetDownloadedCallback throws here, after
            // the download has already finished.
            packetDownloadedCallback(downloadContext);

            return contentsDownloadResponse;
        }

        private async Task<IDownloadResult> DownloadDataPacketContents(string command, Guid downloadId, Guid dataId, Guid targetDataVersionId, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            var startTime = ExecutionStatistics.PrepareNew();

            ActivityManager.CurrentActivity.CommandName = command;
            ActivityManager.CurrentActivity.AddEvent("DownloadDataPacketContents");

            var connection = _dataConnection;

            var getDataVersionQuery = new Tekla.DataSharing.DataTransfer.Queries.DataVersion.GetDataVersionQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), dataId, targetDataVersionId);
            Tekla.DataSharing.DataTransfer.Queries.DataVersion.GetDataVersionQuery.Response getDataVersionIdResponse;
            if (progress != null)
            {
                ActivityManager.CurrentActivity.AddEvent("GetDataVersionWithDownload");
                getDataVersionIdResponse = await connection.QueryAsync(getDataVersionQuery, progress.ReportProgress);
            }
            else
            {
                ActivityManager.CurrentActivity.AddEvent("GetDataVersionWithoutDownload");
                getDataVersionIdResponse = await connection.QueryAsync(getDataVersionQuery);
            }
            if (getDataVersionIdResponse == null)
            {
                ExecutionStatistics.AddOperationToExistingStatistics(startTime);

                return FailedBy(getDataVersionQuery)("Failed to update data version list");
            }
            if (!String.IsNullOrEmpty(getDataVersionIdResponse.ErrorMessage) && getDataVersionIdResponse.ErrorMessage.Equals("404"))
            {
                return new DownloadResult
                {
                    Step = DownloadStep.DataDeleted,
                    Success = false,
                    ErrorCode = FacadeErrorCodes.Base + (Int32)FacadeErrorCodes.DataDeleted,
                    ErrorMessage = "Data has been deleted"
                };
            }
            if (getDataVersionIdResponse.DataId.IsEmpty())
            {
                var result = new DownloadResult
                {
                    Step = DownloadStep.ObjectNotFound,
                    Success = false,
                    ErrorCode = getDataVersionIdResponse.ErrorCode,
                    ErrorMessage = getDataVersionIdResponse.ErrorMessage
                };

                return result;
            }

            var changePacketLink = getDataVersionIdResponse.LocalChangePacketPath;
            var fullPacketLink = getDataVersionIdResponse.LocalPacketPath;
            var changeContentInfo =
                new ChangeContentInfo
                {
                    DataId = Guid.Empty,
                    BaselineDataVersionId = Guid.Empty,
                    TargetDataVersionId = Guid.Empty,
                    BaselineDataVersionNumber = 0,
                    TargetDataVersionNumber = 0,
                    BaselineContentPath = null,
                    ContentPath = null
                };

            // The version-specific overloads ignore the change packet link for the download
            // itself. They still pass that link on to the download context.
            ActivityManager.CurrentActivity.AddEvent("DownloadFullPacket");
            var response = await DownloadContentsFromLink(command, new DataIdContext(dataId), fullPacketLink, downloadFolder, changeContentInfo, progress, startTime, cancellationToken, userObject);

            var contentsDownloadResponse = new DownloadResult()
            {
                Step = DownloadStep.DataPacketDownloaded,
                Success = response.Success,
                MessageId = response.MessageId,
                ErrorCode = response.ErrorCode,
                ErrorMessage = response.ErrorMessage,
                ContentsDownloadResponse = response,
                DataPackageId = getDataVersionIdResponse.DataId
            };

            ActivityManager.CurrentActivity.AddEvent("ReportResult");

            ExecutionStatistics.AddOperationToExistingStatistics(startTime);

            var downloadContext = new DownloadDataContext(_dataConnection, downloadId, dataId, changePacketLink, fullPacketLink, downloadFolder, contentsDownloadResponse, new PathContext(response.ContentPath, response.BaselineContentPath), new ReferencedContentBaselines(), packetDownloadedCallback, progress, userObject, null);
            packetDownloadedCallback(downloadContext);

            return contentsDownloadResponse;
        }

        private async Task<IDownloadResult> DownloadDataPacketContents(string command, Guid downloadId, Guid dataId, int targetDataVersionNumber, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            var startTime = ExecutionStatistics.PrepareNew();

            ActivityManager.CurrentActivity.CommandName = command;
            ActivityManager.CurrentActivity.AddEvent("DownloadDataPacketContents");

            var connection = _dataConnection;

            var getDataVersionQuery = new Tekla.DataSharing.DataTransfer.Queries.DataVersion.GetDataVersionQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), dataId, targetDataVersionNumber);
            Tekla.DataSharing.DataTransfer.Queries.DataVersion.GetDataVersionQuery.Response getDataVersionIdResponse;
            if (progress != null)
            {
                ActivityManager.CurrentActivity.AddEvent("GetDataVersionWithDownload");
                getDataVersionIdResponse = await connection.QueryAsync(getDataVersionQuery, progress.ReportProgress);
            }
            else
            {
                ActivityManager.CurrentActivity.AddEvent("GetDataVersionWithoutDownload");
                getDataVersionIdResponse = await connection.QueryAsync(getDataVersionQuery);
            }
            if (getDataVersionIdResponse == null)
            {
                ExecutionStatistics.AddOperationToExistingStatistics(startTime);

                return FailedBy(getDataVersionQuery)("Failed to update data version list");
            }
            if (!String.IsNullOrEmpty(getDataVersionIdResponse.ErrorMessage) && getDataVersionIdResponse.ErrorMessage.Equals("404"))
            {
                return new DownloadResult
                {
                    Step = DownloadStep.DataDeleted,
                    Success = false,
                    ErrorCode = FacadeErrorCodes.Base + (Int32)FacadeErrorCodes.DataDeleted,
                    ErrorMessage = "Data has been deleted"
                };
            }
            if (getDataVersionIdResponse.DataId.IsEmpty())
            {
                var result = new DownloadResult
                {
                    Step = DownloadStep.ObjectNotFound,
                    Success = false,
                    ErrorCode = getDataVersionIdResponse.ErrorCode,
                    ErrorMessage = getDataVersionIdResponse.ErrorMessage
                };

                return result;
            }

            var changePacketLink = getDataVersionIdResponse.LocalChangePacketPath;
            var fullPacketLink = getDataVersionIdResponse.LocalPacketPath;

            var changeContentInfo =
                new ChangeContentInfo
                {
                    DataId = Guid.Empty,
                    BaselineDataVersionId = Guid.Empty,
                    TargetDataVersionId = Guid.Empty,
                    BaselineDataVersionNumber = 0,
                    TargetDataVersionNumber = 0,
                    BaselineContentPath = null,
                    ContentPath = null
                };

            ActivityManager.CurrentActivity.AddEvent("DownloadFullPacket");
            var response = await DownloadContentsFromLink(command, new DataIdContext(dataId), fullPacketLink, downloadFolder, changeContentInfo, progress, startTime, cancellationToken, userObject);

            var contentsDownloadResponse = new DownloadResult()
            {
                Step = DownloadStep.DataPacketDownloaded,
                Success = response.Success,
                MessageId = response.MessageId,
                ErrorCode = response.ErrorCode,
                ErrorMessage = response.ErrorMessage,
                ContentsDownloadResponse = response,
                DataPackageId = getDataVersionIdResponse.DataId
            };

            ActivityManager.CurrentActivity.AddEvent("ReportResult");

            ExecutionStatistics.AddOperationToExistingStatistics(startTime);

            var downloadContext = new DownloadDataContext(_dataConnection, downloadId, dataId, changePacketLink, fullPacketLink, downloadFolder, contentsDownloadResponse, new PathContext(response.ContentPath, response.BaselineContentPath), new ReferencedContentBaselines(), packetDownloadedCallback, progress, userObject, null);
            packetDownloadedCallback(downloadContext);

            return contentsDownloadResponse;
        }

        private async Task<IDownloadResult> DownloadChangePacketContents(string command, Guid downloadId, Guid dataId, Guid baselineDataVersionId, Guid targetDataVersionId, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            var startTime = ExecutionStatistics.PrepareNew();

            ActivityManager.CurrentActivity.CommandName = command;
            ActivityManager.CurrentActivity.AddEvent("DownloadChangePacketContentsData");

            var connection = _dataConnection;

            var getDataVersionQuery = new Tekla.DataSharing.DataTransfer.Queries.DataVersion.GetDataVersionQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), dataId, targetDataVersionId);
            Tekla.DataSharing.DataTransfer.Queries.DataVersion.GetDataVersionQuery.Response getDataVersionIdResponse;
            if (progress != null)
            {
                ActivityManager.CurrentActivity.AddEvent("GetDataVersionWithDownload");
                getDataVersionIdResponse = await connection.QueryAsync(getDataVersionQuery, progress.ReportProgress);
            }
            else
            {
                ActivityManager.CurrentActivity.AddEvent("GetDataVersionWithoutDownload");
                getDataVersionIdResponse = await connection.QueryAsync(getDataVersionQuery);
            }
            if (getDataVersionIdResponse == null)
            {
                ExecutionStatistics.AddOperationToExistingStatistics(startTime);

                return FailedBy(getDataVersionQuery)("Failed to update data version list");
            }
            if (!String.IsNullOrEmpty(getDataVersionIdResponse.ErrorMessage) && getDataVersionIdResponse.ErrorMessage.Equals("404"))
            {
                return new DownloadResult
                {
                    Step = DownloadStep.DataDeleted,
                    Success = false,
                    ErrorCode = FacadeErrorCodes.Base + (Int32)FacadeErrorCodes.DataDeleted,
                    ErrorMessage = "Data has been deleted"
                };
            }
            if (getDataVersionIdResponse.DataId.IsEmpty())
            {
                var result = new DownloadResult
                {
                    Step = DownloadStep.ObjectNotFound,
                    Success = false,
                    ErrorCode = getDataVersionIdResponse.ErrorCode,
                    ErrorMessage = getDataVersionIdResponse.ErrorMessage
                };

                return result;
            }

            var getContentLinksQuery =
                new Tekla.DataSharing.DataTransfer.Queries.Data.GetContentLinksQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), dataId, baselineDataVersionId, targetDataVersionId);

            Tekla.DataSharing.DataTransfer.Queries.Data.GetContentLinksQuery.Response getContentLinksResponse;
            if (progress != null)
            {
                ActivityManager.CurrentActivity.AddEvent("GetLinksWithDownload");
                getContentLinksResponse = await connection.QueryAsync(getContentLinksQuery, progress.ReportProgress);
            }
            else
            {
                ActivityManager.CurrentActivity.AddEvent("GetLinksWithoutDownload");
                getContentLinksResponse = await connection.QueryAsync(getContentLinksQuery);
            }

            if (getContentLinksResponse == null)
            {
                ExecutionStatistics.AddOperationToExistingStatistics(startTime);

                return FailedBy(getContentLinksQuery)("Failed to update content links");
            }

            var changePacketLink = getContentLinksResponse.LocalChangePacketPath;
            var fullPacketLink = getContentLinksResponse.LocalPacketPath;
            ActivityManager.CurrentActivity.AddEvent("DownloadChangePacket");
            // The data id context is taken from the links response rather than from the dataId
            // parameter. The context passed to the callback, however, still uses the dataId
            // parameter.
            var responses = await DownloadChangePacket(command, new DataIdContext(getContentLinksResponse.DataId), getContentLinksResponse, downloadFolder, progress, startTime, cancellationToken, userObject);
            var changePacketContentsDownloadResult = responses.Item2;
            var contentsDownloadResponse = new DownloadResult()
            {
                Step = DownloadStep.ChangePacketDownloaded,
                Success = changePacketContentsDownloadResult.Success,
                MessageId = changePacketContentsDownloadResult.MessageId,
                ErrorCode = changePacketContentsDownloadResult.ErrorCode,
                ErrorMessage = changePacketContentsDownloadResult.ErrorMessage,
                ContentsDownloadResponse = changePacketContentsDownloadResult,
                DataPackageId = getContentLinksResponse.DataId
            };

            ActivityManager.CurrentActivity.AddEvent("ReportResult");

            ExecutionStatistics.AddOperationToExistingStatistics(startTime);

            // Item1 of the DownloadChangePacket tuple holds the paths for the context, and Item2
            // holds the download result. Both must come from the same call.
            var downloadContext = new DownloadDataContext(_dataConnection, downloadId, dataId, changePacketLink, fullPacketLink, downloadFolder, contentsDownloadResponse, responses.Item1, new ReferencedContentBaselines(), packetDownloadedCallback, progress, userObject, null);
            packetDownloadedCallback(downloadContext);

            return contentsDownloadResponse;
        }

        private async Task<IDownloadResult> DownloadChangePacketContents(string command, Guid downloadId, Guid dataId, Guid baselineDataVersionId, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            var startTime = ExecutionStatistics.PrepareNew();

            ActivityManager.CurrentActivity.CommandName = command;
            ActivityManager.CurrentActivity.AddEvent("DownloadChangePacketContentsData");

            var connection = _dataConnection;

            var getLatestDataVersionQuery =
                new Tekla.DataSharing.DataTransfer.Queries.Data.GetLatestDataVersionQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), dataId);

            Tekla.DataSharing.DataTransfer.Queries.Data.GetLatestDataVersionQuery.Response getDataVersionIdResponse;
            if (progress != null)
            {
                ActivityManager.CurrentActivity.AddEvent("GetLatestDataVersionWithDownload");
                getDataVersionIdResponse = await connection.QueryAsync(getLatestDataVersionQuery, progress.ReportProgress);
            }
            else
            {
                ActivityManager.CurrentActivity.AddEvent("GetLatestDataVersionWithoutDownload");
                getDataVersionIdResponse = await connection.QueryAsync(getLatestDataVersionQuery);
            }
            if (getDataVersionIdResponse == null)
            {
                ExecutionStatistics.AddOperationToExistingStatistics(startTime);

                return FailedBy(getLatestDataVersionQuery)("Failed to update data version list");
            }
            if (!String.IsNullOrEmpty(getDataVersionIdResponse.ErrorMessage) && getDataVersionIdResponse.ErrorMessage.Equals("404"))
            {
                return new DownloadResult
                {
                    Step = DownloadStep.DataDeleted,
                    Success = false,
                    ErrorCode = FacadeErrorCodes.Base + (Int32)FacadeErrorCodes.DataDeleted,
                    ErrorMessage = "Data has been deleted"
                };
            }
            if (getDataVersionIdResponse.DataId.IsEmpty())
            {
                var result = new DownloadResult
                {
                    Step = DownloadStep.ObjectNotFound,
                    Success = false,
                    ErrorCode = getDataVersionIdResponse.ErrorCode,
                    ErrorMessage = getDataVersionIdResponse.ErrorMessage
                };

                return result;
            }

            // The target is the latest version reported by the first query. The change packet
            // therefore always runs from the given baseline up to the newest version.
            var getContentLinksQuery =
                new Tekla.DataSharing.DataTransfer.Queries.Data.GetContentLinksQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), dataId, baselineDataVersionId, getDataVersionIdResponse.DataVersionId);

            Tekla.DataSharing.DataTransfer.Queries.Data.GetContentLinksQuery.Response getContentLinksResponse;
            if (progress != null)
            {
                ActivityManager.CurrentActivity.AddEvent("GetLinksWithDownload");
                getContentLinksResponse = await connection.QueryAsync(getContentLinksQuery, progress.ReportProgress);
            }
            else
            {
                ActivityManager.CurrentActivity.AddEvent("GetLinksWithoutDownload");
                getContentLinksResponse = await connection.QueryAsync(getContentLinksQuery);
            }

            if (getContentLinksResponse == null)
            {
                ExecutionStatistics.AddOperationToExistingStatistics(startTime);

                return FailedBy(getContentLinksQuery)("Failed to update content links");
            }

            var changePacketLink = getContentLinksResponse.LocalChangePacketPath;
            var fullPacketLink = getContentLinksResponse.LocalPacketPath;
            ActivityManager.CurrentActivity.AddEvent("DownloadChangePacket");
            var responses = await DownloadChangePacket(command, new DataIdContext(getContentLinksResponse.DataId), getContentLinksResponse, downloadFolder, progress, startTime, cancellationToken, userObject);
            var changePacketContentsDownloadResult = responses.Item2;
            var contentsDownloadResponse = new DownloadResult()
            {
                Step = DownloadStep.ChangePacketDownloaded,
                Success = changePacketContentsDownloadResult.Success,
                MessageId = changePacketContentsDownloadResult.MessageId,
                ErrorCode = changePacketContentsDownloadResult.ErrorCode,
                ErrorMessage = changePacketContentsDownloadResult.ErrorMessage,
                ContentsDownloadResponse = changePacketContentsDownloadResult,
                DataPackageId = getContentLinksResponse.DataId
            };

            ActivityManager.CurrentActivity.AddEvent("ReportResult");

            ExecutionStatistics.AddOperationToExistingStatistics(startTime);

            var downloadContext = new DownloadDataContext(_dataConnection, downloadId, dataId, changePacketLink, fullPacketLink, downloadFolder, contentsDownloadResponse, responses.Item1, new ReferencedContentBaselines(), packetDownloadedCallback, progress, userObject, null);
            packetDownloadedCallback(downloadContext);

            return contentsDownloadResponse;
        }

        private async Task<IDownloadResult> DownloadChangePacketContents(string command, Guid downloadId, Guid dataId, int baselineDataVersionNumber, int targetDataVersionNumber, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            var startTime = ExecutionStatistics.PrepareNew();

            ActivityManager.CurrentActivity.CommandName = command;
            ActivityManager.CurrentActivity.AddEvent("DownloadChangePacketContentsData");

            var connection = _dataConnection;

            // This overload skips the version lookup and asks for links straight away. Because of
            // that, there is no ObjectNotFound check for an empty data id on this path.
            var getContentLinksQuery =
                new Tekla.DataSharing.DataTransfer.Queries.Data.GetContentLinksQuery(Parameters.AppName, Parameters.AppVersion, Guid.NewGuid(), dataId, baselineDataVersionNumber, targetDataVersionNumber);

            Tekla.DataSharing.DataTransfer.Queries.Data.GetContentLinksQuery.Response getContentLinksResponse;
            if (progress != null)
            {
                ActivityManager.CurrentActivity.AddEvent("GetLinksWithDownload");
                getContentLinksResponse = await connection.QueryAsync(getContentLinksQuery, progress.ReportProgress);
            }
            else
            {
                ActivityManager.CurrentActivity.AddEvent("GetLinksWithoutDownload");
                getContentLinksResponse = await connection.QueryAsync(getContentLinksQuery);
            }

            if (getContentLinksResponse == null)
            {
                ExecutionStatistics.AddOperationToExistingStatistics(startTime);

                return FailedBy(getContentLinksQuery)("Failed to update content links");
            }

            // With version numbers, the content-links response itself carries the 404. It is
            // reported as ChangePacketNotFound rather than DataDeleted, because no version lookup
            // is done before it.
            if (!String.IsNullOrEmpty(getContentLinksResponse.ErrorMessage) && getContentLinksResponse.ErrorMessage.Equals("404"))
            {
                return new DownloadResult
                {
                    Step = DownloadStep.ChangePacketNotFound,
                    Success = false,
                    ErrorMessage = "404",
                    ErrorCode = FacadeErrorCodes.Base + (Int32)FacadeErrorCodes.ChangePacketNotFound
                };
            }

            var changePacketLink = getContentLinksResponse.LocalChangePacketPath;
            var fullPacketLink = getContentLinksResponse.LocalPacketPath;

            ActivityManager.CurrentActivity.AddEvent("DownloadChangePacket");

            var responses = await DownloadChangePacket(command, new DataIdContext(getContentLinksResponse.DataId), getContentLinksResponse, downloadFolder, progress, startTime, cancellationToken, userObject);
            var changePacketContentsDownloadResult = responses.Item2;
            var contentsDownloadResponse = new DownloadResult()
            {
                Step = DownloadStep.ChangePacketDownloaded,
                Success = changePacketContentsDownloadResult.Success,
                MessageId = changePacketContentsDownloadResult.MessageId,
                ErrorCode = changePacketContentsDownloadResult.ErrorCode,
                ErrorMessage = changePacketContentsDownloadResult.ErrorMessage,
                ContentsDownloadResponse = changePacketContentsDownloadResult,
                DataPackageId = getContentLinksResponse.DataId
            };

            ActivityManager.CurrentActivity.AddEvent("ReportResult");

            ExecutionStatistics.AddOperationToExistingStatistics(startTime);

            var downloadContext = new DownloadDataContext(_dataConnection, downloadId, dataId, changePacketLink, fullPacketLink, downloadFolder, contentsDownloadResponse, responses.Item1, new ReferencedContentBaselines(), packetDownloadedCallback, progress, userObject, null);
            packetDownloadedCallback(downloadContext);

            return contentsDownloadResponse;
        }
        #endregion
    }
#pragma warning restore CS1591
}
