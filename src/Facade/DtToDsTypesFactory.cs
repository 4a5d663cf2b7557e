/*
 * Converts DataTransfer objects back into the facade types: users, data, versions, packets, access
 * levels, upload and download info, and version notifications. Times arrive as tick counts and are
 * rebuilt as DateTime values with Kind set to Utc. Integer enum values are parsed back into facade
 * enums, and values that fail to parse fall back to NotDefined or Unknown instead of throwing.
 * Operation infos carry only a user Id, so every converter that touches one takes the users
 * dictionary and resolves the user through it; DataPacketList passes queryResult.Users for this.
 * Missing required fields throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Tekla.DataSharing.Facade
{
    internal static class DtToDsTypesFactory
    {
        /// <summary>
        /// Mirrors DsToDtTypesFactory.CreateUser: the Id must be non-empty, blank text fields
        /// become string.Empty, and CompanyName is copied as is.
        /// </summary>
        internal static User CreateUser(DataTransfer.IUser user)
        {
            if (user == null)
            {
                return null;
            }
            if (user.Id == Guid.Empty)
            {
                throw new ArgumentException("The user does not have id.");
            }
            // new DateTime(ticks) gives Kind Unspecified, and it throws
            // ArgumentOutOfRangeException for negative ticks or ticks past DateTime.MaxValue.
            // SpecifyKind then marks the value as UTC without shifting it, so ticks of 0 give
            // DateTime.MinValue in UTC.
            DateTime createTimeUtc = new DateTime(user.CreateTimeUtcTicks);
            createTimeUtc = DateTime.SpecifyKind(createTimeUtc, DateTimeKind.Utc);
            DateTime updateTimeUtc = new DateTime(user.UpdateTimeUtcTicks);
            updateTimeUtc = DateTime.SpecifyKind(updateTimeUtc, DateTimeKind.Utc);
            return new User(user.Id)
            {
                Email = string.IsNullOrWhiteSpace(user.Email) ? string.Empty : user.Email,
                FirstName = string.IsNullOrWhiteSpace(user.FirstName) ? string.Empty : user.FirstName,
                LastName = string.IsNullOrWhiteSpace(user.LastName) ? string.Empty : user.LastName,
                CompanyId = user.CompanyId,
                CompanyName = user.CompanyName,
                CountryCode = string.IsNullOrWhiteSpace(user.CountryCode) ? string.Empty : user.CountryCode,
                AtcUserId = user.AtcUserId,
                IsPending = user.IsPending,
                CreateTimeUtc = createTimeUtc,
                UpdateTimeUtc = updateTimeUtc
            };
        }

        /// <summary>
        /// Checks run in order. A null operation returns null even if users is null or empty.
        /// Otherwise users must be non-null and non-empty, UserId must be non-empty, and that Id
        /// must be a key. For example, a UserId missing from a two-entry dictionary throws with a
        /// message that names the Id and the count 2. The found transfer user then goes through
        /// CreateUser, so a null dictionary value gives an OperationInfo with a null User.
        /// </summary>
        internal static OperationInfo CreateOperationInfo(DataTransfer.IOperationInfo operationInfo,
                                                          IDictionary<Guid, DataTransfer.User> users)
        {
            if (operationInfo == null)
            {
                return null;
            }
            if (users == null)
            {
                throw new ArgumentNullException("users");
            }
            if (users.Count == 0)
            {
                throw new ArgumentException("Users list is empty.");
            }
            if (operationInfo.UserId == Guid.Empty)
            {
                throw new ArgumentException("User is not defined.");
            }
            if (!users.ContainsKey(operationInfo.UserId))
            {
                throw new ArgumentException(string.Format("User {0} is not listed in dictionary containing {1} user profiles",
                        operationInfo.UserId,
                        users.Count));
            }
            DateTime timeUtc = new DateTime(operationInfo.TimeUtcTicks);
            timeUtc = DateTime.SpecifyKind(timeUtc, DateTimeKind.Utc);
            return new OperationInfo(operationInfo.Id)
            {
                TimeUtc = timeUtc,
                User = CreateUser(users[operationInfo.UserId])
            };
        }

        /// <summary>
        /// The integer is turned into an invariant-culture string and parsed with Enum.TryParse.
        /// TryParse accepts any numeric string, so an integer with no named member, such as 42,
        /// comes back as (AccessLevel)42. NotDefined is returned only for a null input or a string
        /// that TryParse rejects.
        /// </summary>
        internal static AccessLevel CreateAccessLevel(DataTransfer.AccessLevel accessLevel)
        {
            if (accessLevel == null)
            {
                return AccessLevel.NotDefined;
            }
            AccessLevel convertedAccessLevel;
            bool status = Enum.TryParse(accessLevel.EnumValue.ToString(CultureInfo.InvariantCulture),
                                        true,
                                        out convertedAccessLevel);
            if (!status)
            {
                return AccessLevel.NotDefined;
            }
            return convertedAccessLevel;
        }

        /// <summary>
        /// Only Tags is required here; Name is not checked, unlike in the outbound converter. All
        /// four operation infos resolve users through the same dictionary, so a missing user in any
        /// of them throws. AccessExpirationTimeUtc is rebuilt from ticks as UTC, and a blob storage
        /// type outside the mapped three leaves BlobStorage null.
        /// </summary>
        internal static Data CreateData(DataTransfer.IData data, IDictionary<Guid, DataTransfer.User> users)
        {
            if (data == null)
            {
                return null;
            }
            if (data.Tags == null)
            {
                throw new ArgumentException("Data does not have Tags dictionary.");
            }
            DateTime accessExpirationTimeUtc = new DateTime(data.AccessExpirationTimeUtcTicks);
            accessExpirationTimeUtc = DateTime.SpecifyKind(accessExpirationTimeUtc, DateTimeKind.Utc);
            return new Data(data.DataType, data.Id)
            {
                Description = data.Description,
                CreateInfo = CreateOperationInfo(data.CreateInfo, users),
                Name = data.Name,
                UpdateInfo = CreateOperationInfo(data.UpdateInfo, users),
                VersionTimestamp = data.VersionTimestamp,
                CompanyId = data.CompanyId,
                CompanyName = data.CompanyName,
                Tags = CreateTags(data.Tags),
                DeleteInfo = CreateOperationInfo(data.DeleteInfo, users),
                AuthorizationInfo = CreateOperationInfo(data.AuthorizationInfo, users),
                AccessExpirationTimeUtc = accessExpirationTimeUtc,
                AccessLevel = CreateAccessLevel(data.AccessLevel),
                IsDeleted = data.IsDeleted,
                BlobStorage = CreateBlobStorage(data.AlternativeBlobStorage),
            };
        }

        /// <summary>
        /// Unlike the outbound CreateTags, this makes no copy. A Dictionary&lt;string, string&gt;
        /// is returned as the same instance, and the 'as' cast turns any other IDictionary
        /// implementation into null.
        /// </summary>
        internal static Dictionary<string, string> CreateTags(IDictionary<string, string> tags)
        {
            //if tags is null, return null too.
            if (tags == null)
            {
                return null;
            }
            return tags as Dictionary<string, string>;
        }

        /// <summary>
        /// Only Tags is required; DataId is not checked here. Both packets go through hard casts,
        /// so a null result passes through. A result whose type is not the slot's type makes the
        /// cast throw InvalidCastException.
        /// </summary>
        internal static DataVersion CreateDataVersion(DataTransfer.IDataVersion dataVersion,
                                                  IDictionary<Guid, DataTransfer.User> users)
        {
            if (dataVersion == null)
            {
                return null;
            }
            if (dataVersion.Tags == null)
            {
                throw new ArgumentException("DataVersion does not have Tags dictionary.");
            }
            return new DataVersion(dataVersion.DataId, dataVersion.Id)
            {
                Description = dataVersion.Description,
                CreateInfo = CreateOperationInfo(dataVersion.CreateInfo, users),
                Tags = CreateTags(dataVersion.Tags),
                DataId = dataVersion.DataId,
                DataVersionNumber = dataVersion.DataVersionNumber,
                DataChangePacket = (DataChangePacket)CreateDataPacket(dataVersion.DataChangePacket, users),
                FullDataPacket = (FullDataPacket)CreateDataPacket(dataVersion.FullDataPacket, users)
            };
        }

        /// <summary>
        /// DataContentId, a non-blank DataContentChecksum and a non-zero DataContentSize are all
        /// required before the type is examined, so even a packet of an unknown subtype must pass
        /// them before it yields null. The transfer subtype picks the facade subclass, with
        /// FullDataPacket tested first. CreateInfo is resolved through users, so an unknown user Id
        /// makes the conversion throw.
        /// </summary>
        internal static DataPacket CreateDataPacket(DataTransfer.IDataPacket dataPacket,
                                                 IDictionary<Guid, DataTransfer.User> users)
        {
            if (dataPacket == null)
            {
                return null;
            }
            if (dataPacket.DataContentId == Guid.Empty)
            {
                throw new ArgumentException("DataPacket does not have DataContentId");
            }
            if (string.IsNullOrWhiteSpace(dataPacket.DataContentChecksum))
            {
                throw new ArgumentException("DataPacket does not have DataContentChecksum");
            }
            if (dataPacket.DataContentSize == 0)
            {
                throw new ArgumentException("DataPacket does not have DataContentSize");
            }

            if (dataPacket is DataTransfer.FullDataPacket)
            {
                return new FullDataPacket(dataPacket.DataId,
                                          dataPacket.DataVersionId,
                                          dataPacket.Id)
                {
                    DataContentId = dataPacket.DataContentId,
                    DataContentChecksum = dataPacket.DataContentChecksum,
                    DataContentSize = dataPacket.DataContentSize,
                    CreateInfo = CreateOperationInfo(dataPacket.CreateInfo, users),
                    OriginalFileName = dataPacket.OriginalFileName
                };
            }
            if (dataPacket is DataTransfer.DataChangePacket)
            {
                return new DataChangePacket(dataPacket.DataId,
                                            dataPacket.DataVersionId,
                                            dataPacket.Id)
                {
                    DataContentId = dataPacket.DataContentId,
                    DataContentChecksum = dataPacket.DataContentChecksum,
                    DataContentSize = dataPacket.DataContentSize,
                    CreateInfo = CreateOperationInfo(dataPacket.CreateInfo, users),
                    OriginalFileName = dataPacket.OriginalFileName
                };
            }
            // Any other transfer packet subtype maps to null.
            return null;
        }

        /// <summary>
        /// Uses the same parse-and-fallback scheme as CreateAccessLevel, with ObjectType.Unknown
        /// for a null input or a string TryParse rejects.
        /// </summary>
        internal static ObjectType CreateObjectType(DataTransfer.ObjectType objectType)
        {
            if (objectType == null)
            {
                return ObjectType.Unknown;
            }
            ObjectType convertedObjectType;
            bool status = Enum.TryParse(objectType.EnumValue.ToString(CultureInfo.InvariantCulture),
                                        true,
                                        out convertedObjectType);
            if (!status)
            {
                return ObjectType.Unknown;
            }
            return convertedObjectType;
        }

        /// <summary>
        /// Builds the combined record from parts converted independently. Data and
        /// AuthorizationInfo resolve users through the dictionary, while the record's own User is
        /// converted directly without a lookup. A nested converter that throws aborts the whole
        /// conversion, and a null part reaches the constructor as null.
        /// </summary>
        internal static DataAccessLevel CreateDataAccessLevel(DataTransfer.IDataAccessLevel dataAccessLevel,
                                                              IDictionary<Guid, DataTransfer.User> users)
        {
            if (dataAccessLevel == null)
            {
                return null;
            }
            return new DataAccessLevel(
                CreateData(dataAccessLevel.Data, users),
                CreateUser(dataAccessLevel.User),
                CreateAccessLevel(dataAccessLevel.AccessLevel),
                CreateOperationInfo(dataAccessLevel.AuthorizationInfo, users),
                CreateDownloadInfo(dataAccessLevel.DownloadInfo),
                CreateUploadInfo(dataAccessLevel.UploadInfo),
                dataAccessLevel.Id
            );
        }

        /// <summary>
        /// A download record must name its data, its user and its latest version, and
        /// LatestDataVersionNumber must be non-zero. The two times are not validated, so ticks of 0
        /// become DateTime.MinValue in UTC.
        /// </summary>
        internal static DownloadInfo CreateDownloadInfo(DataTransfer.DownloadInfo downloadInfo)
        {
            if (downloadInfo == null)
            {
                return null;
            }
            if (downloadInfo.DataId == Guid.Empty)
            {
                throw new ArgumentException("Data is not defined.");
            }
            if (downloadInfo.UserId == Guid.Empty)
            {
                throw new ArgumentException("User is not defined.");
            }
            if (downloadInfo.LatestDataVersionId == Guid.Empty)
            {
                throw new ArgumentException("LatestDataVersionId is not defined.");
            }
            if (downloadInfo.LatestDataVersionNumber == 0)
            {
                throw new ArgumentException("LatestDataVersionNumber is not defined.");
            }
            DateTime firstDownloadTimeUtc = new DateTime(downloadInfo.FirstDownloadTimeUtcTicks);
            firstDownloadTimeUtc = DateTime.SpecifyKind(firstDownloadTimeUtc, DateTimeKind.Utc);
            DateTime latestDownloadTimeUtc = new DateTime(downloadInfo.LatestDownloadTimeUtcTicks);
            latestDownloadTimeUtc = DateTime.SpecifyKind(latestDownloadTimeUtc, DateTimeKind.Utc);

            return new DownloadInfo
            {
                Id = downloadInfo.Id,
                DataId = downloadInfo.DataId,
                UserId = downloadInfo.UserId,
                FirstDownloadTimeUtc = firstDownloadTimeUtc,
                LatestDownloadTimeUtc = latestDownloadTimeUtc,
                LatestDataVersionId = downloadInfo.LatestDataVersionId,
                LatestDataVersionNumber = downloadInfo.LatestDataVersionNumber
            };
        }

        /// <summary>
        /// Applies the same checks and tick-to-UTC rebuilding as CreateDownloadInfo to the upload
        /// fields.
        /// </summary>
        internal static UploadInfo CreateUploadInfo(DataTransfer.UploadInfo uploadInfo)
        {
            if (uploadInfo == null)
            {
                return null;
            }
            if (uploadInfo.DataId == Guid.Empty)
            {
                throw new ArgumentException("Data is not defined.");
            }
            if (uploadInfo.UserId == Guid.Empty)
            {
                throw new ArgumentException("User is not defined.");
            }
            if (uploadInfo.LatestDataVersionId == Guid.Empty)
            {
                throw new ArgumentException("LatestDataVersionId is not defined.");
            }
            if (uploadInfo.LatestDataVersionNumber == 0)
            {
                throw new ArgumentException("LatestDataVersionNumber is not defined.");
            }
            DateTime firstUploadTimeUtc = new DateTime(uploadInfo.FirstUploadTimeUtcTicks);
            firstUploadTimeUtc = DateTime.SpecifyKind(firstUploadTimeUtc, DateTimeKind.Utc);
            DateTime latestUploadTimeUtc = new DateTime(uploadInfo.LatestUploadTimeUtcTicks);
            latestUploadTimeUtc = DateTime.SpecifyKind(latestUploadTimeUtc, DateTimeKind.Utc);

            return new UploadInfo
            {
                Id = uploadInfo.Id,
                DataId = uploadInfo.DataId,
                UserId = uploadInfo.UserId,
                FirstUploadTimeUtc = firstUploadTimeUtc,
                LatestUploadTimeUtc = latestUploadTimeUtc,
                LatestDataVersionId = uploadInfo.LatestDataVersionId,
                LatestDataVersionNumber = uploadInfo.LatestDataVersionNumber
            };
        }

        /// <summary>
        /// Composes like CreateDataAccessLevel but has no Data part, so the users dictionary is
        /// needed only for AuthorizationInfo.
        /// </summary>
        internal static UserAccessLevel CreateUserAccessLevel(DataTransfer.IUserAccessLevel userAccessLevel,
                                                              IDictionary<Guid, DataTransfer.User> users)
        {
            if (userAccessLevel == null)
            {
                return null;
            }
            return new UserAccessLevel(
                CreateUser(userAccessLevel.User),
                CreateAccessLevel(userAccessLevel.AccessLevel),
                CreateOperationInfo(userAccessLevel.AuthorizationInfo, users),
                CreateDownloadInfo(userAccessLevel.DownloadInfo),
                CreateUploadInfo(userAccessLevel.UploadInfo),
                userAccessLevel.Id
                );
        }

        /// <summary>
        /// Maps each member explicitly instead of casting, so the result does not depend on the
        /// numeric values of either enum. Any type other than the three listed, including
        /// NotDefined, gives null rather than a storage with an undefined type. This matches the
        /// outbound converter, which also drops NotDefined.
        /// </summary>
        internal static BlobStorage CreateBlobStorage(DataTransfer.IBlobStorage blobStorage)
        {
            if (blobStorage == null)
            {
                return null;
            }
            BlobStorageType type;
            switch (blobStorage.BlobStorageType)
            {
                case DataTransfer.BlobStorageType.AzureBlobStorage:
                    type = BlobStorageType.AzureBlobStorage;
                    break;
                case DataTransfer.BlobStorageType.LocalBlobStorage:
                    type = BlobStorageType.LocalBlobStorage;
                    break;
                case DataTransfer.BlobStorageType.FileSystemBlobStorage:
                    type = BlobStorageType.FileSystemBlobStorage;
                    break;
                default:
                    return null;
            }
            return new BlobStorage()
            {
                BlobStorageType = type,
                BlobStorageLocation = blobStorage.BlobStorageLocation
            };
        }

        /// <summary>
        /// This converter is public, unlike the others, and needs no users dictionary because it
        /// reads only the event time ticks, data Id, event type and Id. The event time is rebuilt
        /// as UTC. An unrecognised event type falls back to NotDefined rather than throwing, and
        /// the data Id is not validated.
        /// </summary>
        public static DataVersionNotification CreateDataVersionNotification(DataTransfer.IDataVersionNotification dataVersionNotification)
        {
            if (dataVersionNotification == null)
            {
                return null;
            }
            DateTime eventTimeUtc = new DateTime(dataVersionNotification.EventTimeUtcTicks);
            eventTimeUtc = DateTime.SpecifyKind(eventTimeUtc, DateTimeKind.Utc);
            DataVersionEventType versionEventType;
            switch (dataVersionNotification.DataVersionEventType)
            {
                case DataTransfer.DataVersionEventType.DataVersionAdded:
                    versionEventType = DataVersionEventType.DataVersionAdded;
                    break;
                case DataTransfer.DataVersionEventType.FullDataPacketAdded:
                    versionEventType = DataVersionEventType.FullDataPacketAdded;
                    break;
                case DataTransfer.DataVersionEventType.NotDefined:
                default:
                   versionEventType = DataVersionEventType.NotDefined;
                    break;
            }
            return new DataVersionNotification(eventTimeUtc, dataVersionNotification.DataId, versionEventType, dataVersionNotification.Id);
        }
    }
}
