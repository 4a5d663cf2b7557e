/*
 * Converts facade-side interface objects into the DataTransfer types, one static method per target
 * type. Most methods return null for null input and throw ArgumentException when a required
 * identifier or field is missing, so the caller gets either a filled transfer object or an
 * exception. CreateUploadPacket, CreateData and CreateDataVersion call the smaller converters
 * (CreateOperationInfo, CreateTags, CreateDataPacket, CreateBlobStorage, CreateAccessLevel), so a
 * validation failure in a nested object surfaces from the outer call. Enum values cross over as
 * their integer values, and times as raw tick counts.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.Facade
{
    internal static class DsToDtTypesFactory
    {
        /// <summary>
        /// An operation is sent as UTC ticks plus the user's Id, not the whole user. A null
        /// operation is allowed and maps to null, but an operation with a DateTime.MinValue time or
        /// no user is rejected. The Ticks value is taken as it is, so a TimeUtc whose Kind is not
        /// UTC is not converted first.
        /// </summary>
        internal static DataTransfer.OperationInfo CreateOperationInfo(IOperationInfo operationInfo)
        {
            if (operationInfo == null)
            {
                return null;
            }
            // DateTime.MinValue is the marker for a time that was never set.
            if (operationInfo.TimeUtc == DateTime.MinValue)
            {
                throw new ArgumentException("Time is not defined.");
            }
            if (operationInfo.User == null)
            {
                throw new ArgumentException("User is not defined.");
            }
            return new DataTransfer.OperationInfo(operationInfo.TimeUtc.Ticks, operationInfo.User.Id, operationInfo.Id);
        }

        /// <summary>
        /// The enum is cast to its underlying integer with no range check, so any value is passed
        /// through; DtToDsTypesFactory.CreateAccessLevel parses the integer back.
        /// </summary>
        internal static DataTransfer.AccessLevel CreateAccessLevel(AccessLevel accessLevel)
        {
            return new DataTransfer.AccessLevel
            {
                EnumValue = (int)accessLevel
            };
        }

        /// <summary>
        /// Name must be non-blank and Tags non-null. Each of the four operation infos may be null,
        /// but any that is present must pass CreateOperationInfo's checks, or this call throws.
        /// </summary>
        internal static DataTransfer.Data CreateData(IData data)
        {
            if (data == null)
            {
                return null;
            }
            if (string.IsNullOrWhiteSpace(data.Name))
            {
                throw new ArgumentException("Data does not have Name.");
            }
            if (data.Tags == null)
            {
                throw new ArgumentException("Data does not have Tags dictionary.");
            }
            // AccessExpirationTimeUtcTicks is not taken from the source object; it is always
            // DateTime.MinValue.Ticks, which is 0. A blob storage of type NotDefined becomes a
            // null AlternativeBlobStorage.
            return new DataTransfer.Data(data.Id)
            {
                Description = data.Description,
                CreateInfo = CreateOperationInfo(data.CreateInfo),
                Name = data.Name,
                UpdateInfo = CreateOperationInfo(data.UpdateInfo),
                VersionTimestamp = data.VersionTimestamp,
                DataType = data.DataType,
                CompanyId = data.CompanyId,
                CompanyName = data.CompanyName,
                Tags = CreateTags(data.Tags),
                DeleteInfo = CreateOperationInfo(data.DeleteInfo),
                AuthorizationInfo = CreateOperationInfo(data.AuthorizationInfo),
                AccessExpirationTimeUtcTicks = DateTime.MinValue.Ticks,
                AccessLevel = CreateAccessLevel(data.AccessLevel),
                IsDeleted = data.IsDeleted,
                AlternativeBlobStorage = CreateBlobStorage(data.BlobStorage),
            };
        }

        /// <summary>
        /// DataId must be non-empty; the version's own Id is not checked. Each packet goes through
        /// CreateDataPacket and is then narrowed with 'as', so a converted packet whose type is not
        /// the slot's type becomes null instead of throwing.
        /// </summary>
        internal static DataTransfer.DataVersion CreateDataVersion(IDataVersion dataVersion)
        {
            if (dataVersion == null)
            {
                return null;
            }
            if (dataVersion.DataId == Guid.Empty)
            {
                throw new ArgumentException("DataVersion does not have DataId");
            }
            if (dataVersion.Tags == null)
            {
                throw new ArgumentException("DataVersion does not have Tags dictionary.");
            }
            return new DataTransfer.DataVersion(dataVersion.DataId, dataVersion.Id)
            {
                Description = dataVersion.Description,
                CreateInfo = CreateOperationInfo(dataVersion.CreateInfo),
                Tags = CreateTags(dataVersion.Tags),
                DataId = dataVersion.DataId,
                DataVersionNumber = dataVersion.DataVersionNumber,
                DataChangePacket = CreateDataPacket(dataVersion.DataChangePacket) as DataTransfer.DataChangePacket,
                FullDataPacket = CreateDataPacket(dataVersion.FullDataPacket) as DataTransfer.FullDataPacket,
            };
        }

        /// <summary>
        /// Only DataContentId is validated here; checksum and size are copied as they are, while
        /// the inbound converter in DtToDsTypesFactory also requires them. The runtime type picks
        /// the transfer subclass: FullDataPacket is tested first, then DataChangePacket.
        /// </summary>
        internal static DataTransfer.DataPacket CreateDataPacket(IDataPacket dataPacket)
        {
            if (dataPacket == null)
            {
                return null;
            }
            if (dataPacket.DataContentId == Guid.Empty)
            {
                throw new ArgumentException("DataPacket does not have DataContentId");
            }

            if (dataPacket is FullDataPacket)
            {
                return new DataTransfer.FullDataPacket(dataPacket.DataId,
                                                       dataPacket.DataVersionId,
                                                       dataPacket.Id)
                {
                    DataContentId = dataPacket.DataContentId,
                    DataContentChecksum = dataPacket.DataContentChecksum,
                    DataContentSize = dataPacket.DataContentSize,
                    OriginalFileName = dataPacket.OriginalFileName
                };
            }
            if (dataPacket is DataChangePacket)
            {
                return new DataTransfer.DataChangePacket(dataPacket.DataId,
                                                         dataPacket.DataVersionId,
                                                         dataPacket.Id)
                {
                    DataContentId = dataPacket.DataContentId,
                    DataContentChecksum = dataPacket.DataContentChecksum,
                    DataContentSize = dataPacket.DataContentSize,
                    OriginalFileName = dataPacket.OriginalFileName
                };
            }
            // Any other IDataPacket implementation gives null, which CreateUploadPacket passes on
            // as a null DataPacket.
            return null;
        }

        /// <summary>
        /// Blank or whitespace-only Email, FirstName, LastName and CountryCode become string.Empty,
        /// while CompanyName is copied as is and may stay null. The two times are sent as raw
        /// ticks, and DtToDsTypesFactory.CreateUser rebuilds them with Kind set to Utc.
        /// </summary>
        internal static DataTransfer.User CreateUser(IUser user)
        {
            if (user == null)
            {
                return null;
            }
            if (user.Id == Guid.Empty)
            {
                throw new ArgumentException("The user does not have id.");
            }
            return new DataTransfer.User(user.Id)
            {
                Email = string.IsNullOrWhiteSpace(user.Email) ? string.Empty : user.Email,
                FirstName = string.IsNullOrWhiteSpace(user.FirstName) ? string.Empty : user.FirstName,
                LastName = string.IsNullOrWhiteSpace(user.LastName) ? string.Empty : user.LastName,
                CompanyId = user.CompanyId,
                CompanyName = user.CompanyName,
                CountryCode = string.IsNullOrWhiteSpace(user.CountryCode) ? string.Empty : user.CountryCode,
                AtcUserId = user.AtcUserId,
                IsPending = user.IsPending,
                CreateTimeUtcTicks = user.CreateTimeUtc.Ticks,
                UpdateTimeUtcTicks = user.UpdateTimeUtc.Ticks
            };
        }

        /// <summary>
        /// Exactly one identifier is used, in priority order: UserId, then AtcUserId together with
        /// CompanyId, then Email. For example, a reference with an empty UserId, a set AtcUserId
        /// and an Email is sent by AtcUserId, and its Email is ignored. A reference with none of
        /// the three throws.
        /// </summary>
        internal static DataTransfer.UserReference CreateUserReference(IUserReference userReference)
        {
            if (userReference == null)
            {
                return null;
            }
            if (userReference.UserId != Guid.Empty)
            {
                return DataTransfer.UserReference.CreateByUserId(userReference.UserId);
            }
            if (userReference.AtcUserId != Guid.Empty)
            {
                return DataTransfer.UserReference.CreateByAtcUserId(userReference.AtcUserId, userReference.CompanyId);
            }
            if (!string.IsNullOrWhiteSpace(userReference.Email))
            {
                return DataTransfer.UserReference.CreateByEmail(userReference.Email);
            }
            throw new ArgumentException("Given user reference has no user identifier.");
        }

        /// <summary>
        /// Uses the same blank-to-empty normalisation as CreateUser, but a profile has no Id, so
        /// nothing is validated and only null input returns null.
        /// </summary>
        internal static DataTransfer.UserProfile CreateUserProfile(IUserProfile userProfile)
        {
            if (userProfile == null)
            {
                return null;
            }
            return new DataTransfer.UserProfile
            {
                Email = string.IsNullOrWhiteSpace(userProfile.Email) ? string.Empty : userProfile.Email,
                FirstName = string.IsNullOrWhiteSpace(userProfile.FirstName) ? string.Empty : userProfile.FirstName,
                LastName = string.IsNullOrWhiteSpace(userProfile.LastName) ? string.Empty : userProfile.LastName,
                CompanyId = userProfile.CompanyId,
                CompanyName = userProfile.CompanyName,
                CountryCode = string.IsNullOrWhiteSpace(userProfile.CountryCode) ? string.Empty : userProfile.CountryCode,
                AtcUserId = userProfile.AtcUserId
            };
        }

        /// <summary>
        /// Each part is converted on its own, so a null Data, DataVersion, DataPacket, BlobStorage
        /// or tags dictionary just yields a null member. Validation errors from CreateData,
        /// CreateDataVersion or CreateDataPacket propagate before the packet is built.
        /// </summary>
        internal static DataTransfer.UploadPacket CreateUploadPacket(IUploadPacket uploadPacket)
        {
            if (uploadPacket == null)
            {
                return null;
            }
            DataTransfer.Data data = CreateData(uploadPacket.Data);
            Dictionary<string, string> dataTags = CreateTags(uploadPacket.DataTags);

            DataTransfer.DataVersion dataVersion = CreateDataVersion(uploadPacket.DataVersion);
            Guid previousDataVersionId = uploadPacket.PreviousDataVersionId;
            Dictionary<string, string> dataVersionTags = CreateTags(uploadPacket.DataVersionTags);

            DataTransfer.DataPacket dataPacket = CreateDataPacket(uploadPacket.DataPacket);
            DataTransfer.BlobStorage blobStorage = CreateBlobStorage(uploadPacket.BlobStorage);

            return new DataTransfer.UploadPacket(uploadPacket.Id)
            {
                UploadId = uploadPacket.UploadId,
                Data = data,
                DataTags = dataTags,
                DataVersion = dataVersion,
                PreviousDataVersionId = previousDataVersionId,
                DataVersionTags = dataVersionTags,
                DataPacket = dataPacket,
                BlobStorage = blobStorage
            };
        }

        /// <summary>
        /// If the input already is a Dictionary&lt;string, string&gt;, the same instance is
        /// returned, so later changes to the result also change the caller's dictionary. Any other
        /// IDictionary is copied into a new Dictionary that uses the default comparer.
        /// </summary>
        internal static Dictionary<string, string> CreateTags(IDictionary<string, string> tags)
        {
            //if tags is null, return null too.
            if (tags == null)
            {
                return null;
            }
            return tags as Dictionary<string, string> ?? new Dictionary<string, string>(tags);
        }

        /// <summary>
        /// Cast to the underlying integer with no range check, like CreateAccessLevel.
        /// </summary>
        internal static DataTransfer.ObjectType CreateObjectType(ObjectType objectType)
        {
            return new DataTransfer.ObjectType()
            {
                EnumValue = (int)objectType
            };
        }

        /// <summary>
        /// BlobStorageType.NotDefined is treated like a missing storage and yields null. Any other
        /// type is sent as its integer value, with the location string unchanged.
        /// </summary>
        internal static DataTransfer.BlobStorage CreateBlobStorage(IBlobStorage blobStorage)
        {
            if (blobStorage == null)
            {
                return null;
            }
            if (blobStorage.BlobStorageType == BlobStorageType.NotDefined)
            {
                return null;
            }
            return new DataTransfer.BlobStorage((int)blobStorage.BlobStorageType, blobStorage.BlobStorageLocation);
        }
    }
}
