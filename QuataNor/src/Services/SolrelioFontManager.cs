/*
 * Keeps the installed fonts in step with the user's synchronization items from the API. A
 * synchronization asks for the items changed since the stored server timestamp, or for all of
 * them, then installs, updates or removes fonts to match. It stores the new timestamp only when
 * every step succeeded, and afterwards removes fonts past their expiry. Each installed font has a
 * record in the agent's database, a downloaded file in the agent's font folder and an installed
 * copy placed by InstallFontFile. Synchronization and the removal of all fonts both take
 * _syncLock, so they never run at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Belvodex.Commons.Data;
using log4net;
using QuataNor.Interfaces.WcfObjects;
using ServiceStack.OrmLite;
using Solrelio.API;
using Solrelio.API.Common.DataObjects.Users;
using Solrelio.API.Services;
using Solrelio.Data.Collections;
using Solrelio.Data.Extensions;
using Solrelio.Data.Services;

namespace QuataNor.Services
{
    /// <summary>
    /// Installs the fonts the user's synchronization items make available (rentals, trials, shares) into the
    /// agent's font folder and for the current user, and removes them once unavailable or expired.
    /// </summary>
    public class SolrelioFontManager : IFontManager
    {
        /// <summary>
        /// Holds the server timestamp of the last synchronization that completed without a failure.
        /// When it is absent, the next synchronization asks for every item.
        /// </summary>
        private const string LAST_SYNC_TIMESTAMP_OPTION_KEY = "fonts.lastSyncTimestamp";

        private static readonly ILog Logger = LogManager.GetLogger(typeof(SolrelioFontManager));

        private readonly AgentServiceContext _context;
        private readonly IDataService _dataService;
        private readonly IUserService _userService;
        private readonly IFontService _fontService;
        private readonly SemaphoreSlim _syncLock = new SemaphoreSlim(1, 1);

        public SolrelioFontManager(AgentServiceContext context, IDataService dataService, IUserService userService, IFontService fontService)
        {
            _context = context;
            _dataService = dataService;
            _userService = userService;
            _fontService = fontService;
        }

        public async Task SynchronizeFontsAsync(bool force = false)
        {
            await _syncLock.WaitAsync().ConfigureAwait(false);
            try
            {
                // An exception from the API call passes on to the caller after the expiry pass
                // below.
                await ApplySynchronizationItemsAsync(force).ConfigureAwait(false);
            }
            finally
            {
                // Expired fonts go even when the server could not be asked.
                foreach (var record in LoadRecords().Where(r => IsExpired(r.ExpiresTimestamp)))
                {
                    RemoveFont(record);
                }
                // Released only after the expiry pass, so the removals also run under the lock.
                _syncLock.Release();
            }
        }

        public async Task RemoveAllFontsAsync()
        {
            await _syncLock.WaitAsync().ConfigureAwait(false);
            try
            {
                foreach (var record in LoadRecords())
                {
                    RemoveFont(record);
                }
                // Without the timestamp, the next synchronization gets the full list, so it also
                // removes the records the server no longer lists.
                _dataService.Options.RemoveOption(LAST_SYNC_TIMESTAMP_OPTION_KEY);
            }
            finally
            {
                _syncLock.Release();
            }
        }

        public IEnumerable<WcfFontRecord> GetInstalledFonts()
        {
            // Materialized with ToList. A stored 0 becomes a null ExpiresTime, and any other value
            // is converted from Unix seconds.
            return LoadRecords().Select(r => new WcfFontRecord
            {
                FontName = r.FontName,
                FontInstallName = r.FontInstallName,
                FontFileName = r.FontFileName,
                IsTrial = r.IsTrial,
                ExpiresTime = r.ExpiresTimestamp == 0 ? (DateTime?)null : DateTimeHelpers.CreateFromUnixTimestamp(r.ExpiresTimestamp)
            }).ToList();
        }

        /// <summary>
        /// Installs <paramref name="fontFile" /> for the current user; returns the installed file's path.
        /// </summary>
        protected virtual string InstallFontFile(string fontFile, string fontName) => UserFontInstaller.Install(fontFile, fontName);

        protected virtual void UninstallFontFile(string installedFile, string fontName) => UserFontInstaller.Uninstall(installedFile, fontName);

        private async Task ApplySynchronizationItemsAsync(bool force)
        {
            // With force the full list is requested, just as if there had never been a
            // synchronization.
            var lastTimestamp = force ? null : _dataService.Options.GetLongValue(LAST_SYNC_TIMESTAMP_OPTION_KEY);
            var response = await ApiClient.ApiCall(() => _userService.ListSynchronizationItems("full", lastTimestamp)).ConfigureAwait(false);
            // A null list counts as empty, so on a full synchronization every installed font is
            // removed.
            var items = response.Items ?? new List<SynchronizationItemDataObject>();
            var records = LoadRecords().ToDictionary(r => r.Id);
            // Cleared by any failed install or removal, which leaves the stored timestamp
            // unchanged.
            var isComplete = true;

            // Without a timestamp the list is complete: a font it leaves out is no longer the user's.
            if (lastTimestamp == null)
            {
                foreach (var record in records.Values.Where(r => items.All(i => i.Id != r.Id)))
                {
                    isComplete &= RemoveFont(record);
                }
            }

            foreach (var item in items)
            {
                records.TryGetValue(item.Id, out var record);
                // A null expiry counts as 0, which never expires. Example: an available item whose
                // ExpiresTimestamp is one second in the past is removed, just like an unavailable
                // one.
                if (!item.IsAvailable || IsExpired(item.ExpiresTimestamp ?? 0))
                {
                    // An item with no record has nothing to remove, so it counts as done.
                    isComplete &= record == null || RemoveFont(record);
                }
                else if (record == null || record.Checksum != item.Checksum || !File.Exists(record.FontFileName))
                {
                    // Reinstalls when there is no record, the checksum has changed, or the
                    // installed file is gone. The old record is removed inside InstallFontAsync.
                    isComplete &= await InstallFontAsync(item, record).ConfigureAwait(false);
                }
                else
                {
                    // Renewed, or a trial turned rental: the installed file stays.
                    record.IsTrial = item.IsTrial;
                    record.ExpiresTimestamp = item.ExpiresTimestamp ?? 0;
                    SaveRecord(record);
                }
            }

            // After a failure the same items are asked for again next time.
            if (isComplete)
            {
                // The timestamp stored comes from the response, not from the local clock.
                _dataService.Options.SetLongValue(LAST_SYNC_TIMESTAMP_OPTION_KEY, response.ServerTimestamp);
            }
        }

        private async Task<bool> InstallFontAsync(SynchronizationItemDataObject item, InstalledFontRecord previous)
        {
            try
            {
                byte[] data;
                // The trial flag goes to the API as 1 or 0, and the content is disposed once its
                // bytes are read.
                using (var content = await ApiClient.ApiCall(() => _fontService.DownloadFont(item.Id, item.IsTrial ? 1 : 0)).ConfigureAwait(false))
                {
                    data = await content.ReadAsByteArrayAsync().ConfigureAwait(false);
                }
                // Verification is skipped when the item has no checksum. The comparison ignores
                // case because ComputeChecksum yields lowercase hex.
                if (!string.IsNullOrEmpty(item.Checksum) && !string.Equals(ComputeChecksum(data), item.Checksum, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidDataException("The downloaded font does not match its checksum.");
                }
                // The old version is removed only after the new download is verified, so a failed
                // download leaves it installed. If removing it fails, nothing new is written.
                if (previous != null && !RemoveFont(previous))
                {
                    return false;
                }

                // Path.GetFileName drops any folder parts of the name, so the file lands in
                // FontsFolder. For example, install name Foo with extension otf gives
                // FontsFolder\Foo.otf.
                var fontFile = Path.Combine(_context.FontsFolder, Path.GetFileName($"{item.FontInstallName}.{item.FontExtension}"));
                File.WriteAllBytes(fontFile, data);
                SaveRecord(new InstalledFontRecord
                {
                    Id = item.Id,
                    FontName = item.FontName,
                    FontInstallName = item.FontInstallName,
                    FontFileName = InstallFontFile(fontFile, item.FontName),
                    Checksum = item.Checksum,
                    IsTrial = item.IsTrial,
                    ExpiresTimestamp = item.ExpiresTimestamp ?? 0
                });
                Logger.Info($"Installed font {item.FontInstallName}.");
                return true;
            }
            catch (Exception e)
            {
                Logger.Error($"Unable to install font {item.FontInstallName}.", e);
                return false;
            }
        }

        /// <summary>
        /// Uninstalls the font and deletes its files and record; false (logged) when that failed, the record then stays.
        /// </summary>
        private bool RemoveFont(InstalledFontRecord record)
        {
            try
            {
                // The font is uninstalled first. If that throws, the agent's file and the record
                // stay, and a later synchronization tries again.
                UninstallFontFile(record.FontFileName, record.FontName);
                // The agent's copy is found by the installed file's name, which
                // UserFontInstaller.Install keeps from the FontsFolder file.
                File.Delete(Path.Combine(_context.FontsFolder, Path.GetFileName(record.FontFileName)));
                var id = record.Id;
                _dataService.Connection.Delete<InstalledFontRecord>(r => r.Id == id);
                Logger.Info($"Removed font {record.FontInstallName}.");
                return true;
            }
            catch (Exception e)
            {
                Logger.Error($"Unable to remove font {record.FontInstallName}.", e);
                return false;
            }
        }

        private List<InstalledFontRecord> LoadRecords()
        {
            lock (_dataService.Connection)
            {
                return _dataService.Connection.SelectLazy<InstalledFontRecord>().ToList();
            }
        }

        private void SaveRecord(InstalledFontRecord record)
        {
            var id = record.Id;
            _dataService.Connection.InsertOrUpdateExisting(record, r => r.Id == id);
        }

        /// <summary>
        /// A value of 0 never expires, and a timestamp equal to the current second already counts
        /// as expired.
        /// </summary>
        private static bool IsExpired(long expiresTimestamp) => expiresTimestamp != 0 && expiresTimestamp <= DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        private static string ComputeChecksum(byte[] data)
        {
            using (var md5 = MD5.Create())
            {
                // Each hash byte becomes two lowercase hex digits, which gives 32 characters for
                // MD5.
                return string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
            }
        }
    }
}
