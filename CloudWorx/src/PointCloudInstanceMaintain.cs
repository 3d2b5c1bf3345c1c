/*
 * Manages the Revit PointCloudInstance elements that show the engine's points. It names each point
 * cloud type from a prefix, the process id and the formatted user name, creates one pinned
 * instance placed by the project transform plus the engine offset, and finds, hides or deletes
 * instances by parsing that name back. IsRuntime matches both this process and this user, while
 * IsOwned matches the user only. This lets UpdatePointCloudInstance delete every instance the user
 * owns and create a fresh one inside one transaction group. GetProjectTransform keeps the last
 * project transform in a static field for times when no project location exists. The level helpers
 * find, check or create levels by name.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Interface;

using CloudWorx;

using PT3D = SelviZa.CloudWorx.PNT3D;
using System.Diagnostics;
using CloudWorx.UI;
using CloudWorx.Properties;

namespace CloudWorx
{
    public static class PointCloudInstanceMaintain
    {
        /// <summary>
        /// Holds the last transform read from a project location. It starts as identity, so a call
        /// made before any successful read returns identity.
        /// </summary>
        private static Transform _LastProjectTxf = Transform.Identity;

        // this is a constant-to-delete, only one is allowed by host
        private static string _CloudWorxPcFileOld = "CloudWorx Point Clouds";
        // this is the constant prefix, followed by process id and user name
        private static string _CloudWorxPcFilePrefix = "CloudWorxPointCloud";
        /// <summary>
        /// An empty value means the name has not been built yet. CloudWorxPcFile fills it on first
        /// use.
        /// </summary>
        private static string _CloudWorxPcFile = "";

        // don't return identity transform to host when project location can't be obtained
        public static Transform GetProjectTransform(Document document)
        {
            Transform totalTxf;
            if (document == null || document.ActiveProjectLocation == null)
            {
                // during model unloading, there is no project location element available, therefore we
                // keep the last used project transform instead to avoid a temporary structure regeneration
                // in the wrong position.
                totalTxf = _LastProjectTxf; 
            }
            else
            {
                totalTxf = document.ActiveProjectLocation.GetTotalTransform();
                // A separate Transform is stored, so the fallback keeps the value from the last
                // call that had a location.
                _LastProjectTxf = new Transform(totalTxf);
            }
            return totalTxf;
        }

        private static Transform GetTotalTransform(Document document)
        {
            Transform totalTxf = GetProjectTransform(document);
            CwDouble3D offset = CloudWorxProj.GetCwOffset();
            // A zero offset leaves the project transform unchanged. Otherwise a translation by the
            // offset is composed on the right of the project transform.
            if (!offset.IsZeroLength)
            {
                Transform cwTxf = Transform.CreateTranslation(new XYZ(offset.X, offset.Y, offset.Z));
                totalTxf *= cwTxf;
            }
            return totalTxf;
        }

        public static void LogTotalTransform(Document document)
        {
            Transform totalTxf = GetProjectTransform(document);
            // Unlike GetProjectTransform, this reads ActiveProjectLocation directly, so it expects
            // a document that has a project location.
            Transform projLocTxf = document.ActiveProjectLocation.GetTransform();

            CrLog.WriteLine("Project location transform = o{0} + x{1} y{2} z{3}", projLocTxf.Origin, projLocTxf.BasisX, projLocTxf.BasisY, projLocTxf.BasisZ);
            CrLog.WriteLine("Project location total transform = o{0} + x{1} y{2} z{3}", totalTxf.Origin, totalTxf.BasisX, totalTxf.BasisY, totalTxf.BasisZ);

            CwDouble3D offset = CloudWorxProj.GetCwOffset();
            if (!offset.IsZeroLength)
            {
                Transform cwTxf = Transform.CreateTranslation(new XYZ(offset.X, offset.Y, offset.Z));
                totalTxf *= cwTxf;
                CrLog.WriteLine("Combined with CloudWorx large offset {0}", offset);
                CrLog.WriteLine("Project location total transform = o{0} + x{1} y{2} z{3}", totalTxf.Origin, totalTxf.BasisX, totalTxf.BasisY, totalTxf.BasisZ);
            }
        }

        public static string CloudWorxPcFile()
        {
            // The name is built once per process and cached. For process 4321 and user "ab", it is
            // "CloudWorxPointCloud_4321_ab".
            if (_CloudWorxPcFile == "")
                _CloudWorxPcFile = _CloudWorxPcFilePrefix + "_" + Process.GetCurrentProcess().Id.ToString() + "_" + FormatUserName(Environment.UserName);
            return _CloudWorxPcFile;
        }
        internal static string FormatUserName(string name)
        {
            // Trimming first means a space can never be at index 0, so the cut below keeps the
            // text before the first inner space. For example, " a b_c " becomes "a b_c", then "a
            // b-c", then "a".
            string formatted = name.Trim(' ');
            // Underscores are replaced because underscore is the field separator in the point
            // cloud name. A formatted user name therefore never adds extra fields.
            formatted = formatted.Replace('_', '-');
            int space = formatted.IndexOf(' ');
            if (space > 0) formatted = formatted.Substring(0, space);
            return formatted;
        }
        internal static bool SplitPcFile(string pcFile, out int pid, out string userName)
        {
            pid = 0;
            userName = "";
            string[] parts = pcFile.Split('_');
            // A name needs at least prefix, pid and user fields. Otherwise pid stays 0, userName
            // stays empty and the result is false.
            if (parts.Length < 3) return false;
            if (parts[0] != _CloudWorxPcFilePrefix) return false;
            if (!int.TryParse(parts[1], out pid)) return false;
            // With more than three fields, the user is everything after the second underscore. The
            // search starts at prefix length + 2, which is past the first underscore and the first
            // pid digit. For example, "CloudWorxPointCloud_12_ab_cd" yields "ab_cd", which formats
            // to "ab-cd".
            userName = parts.Length == 3 ? parts[2] : pcFile.Substring(pcFile.IndexOf('_', _CloudWorxPcFilePrefix.Length + 2) + 1);
            userName = FormatUserName(userName);
            return true;
        }
        public static bool IsRuntime(string pcFile)
        {
            // The fixed legacy name never counts as a runtime instance, even though it does not
            // match the prefix anyway.
            if (pcFile == _CloudWorxPcFileOld) return false;
            string[] parts = pcFile.Split('_');
            if (parts.Length < 3) return false;
            if (parts[0] != _CloudWorxPcFilePrefix) return false;
            int pid;
            if (!int.TryParse(parts[1], out pid)) return false;
            // A name from another process, including an earlier session of the same user, is not
            // runtime. This is what separates IsRuntime from IsOwned.
            if (pid != Process.GetCurrentProcess().Id) return false;
            string user = parts.Length == 3 ? parts[2] : pcFile.Substring(pcFile.IndexOf('_', _CloudWorxPcFilePrefix.Length + 2) + 1);
            // Both sides go through FormatUserName, so a raw name that differs only by spaces or
            // underscores still compares equal.
            if (FormatUserName(user) != FormatUserName(Environment.UserName)) return false;
            return true;
        }

        public static bool IsOwned(string pcFile)
        {
            if (pcFile == _CloudWorxPcFileOld) return false;
            string[] parts = pcFile.Split('_');
            if (parts.Length < 3) return false;
            if (parts[0] != _CloudWorxPcFilePrefix) return false;
            // The pid field is not parsed or checked, so a user owns instances from every process
            // that carries their name.
            string user = parts.Length == 3 ? parts[2] : pcFile.Substring(pcFile.IndexOf('_', _CloudWorxPcFilePrefix.Length + 2) + 1);
            if (FormatUserName(user) != FormatUserName(Environment.UserName)) return false;
            return true;
        }

        public static PointCloudInstance CreatePointCloudInstance(Document document)
        {
            PointCloudInstance earlierPcu = null;
            using (SafeTransaction trans = new SafeTransaction(document, "create point cloud"))
            {
                trans.Start();
                // The type is created under the engine identifier "CloudWorx" with this process's
                // runtime name. That name is what IsRuntime and IsOwned later parse.
                PointCloudType pcType = PointCloudType.Create(document, "CloudWorx", CloudWorxPcFile());
                Transform totalTxf = GetTotalTransform(document);
                earlierPcu = PointCloudInstance.Create(document, pcType.Id, totalTxf);
                // Instances are created pinned. DeletePointCloudInstance unpins each one before
                // deleting it.
                earlierPcu.Pinned = true;
                trans.Commit();
            }
            return earlierPcu;
        }

        // if deleteAll=true, delete all, else only own ones
        public static void DeletePointCloudInstance(Document document, bool deleteAll)
        {
            // Read-only documents are left untouched, and the method returns without error.
            if (document.IsReadOnly)
                return;

            IList<PointCloudInstance> oldPointCloudInstances = GetPointCloudInstances(document);
            if (oldPointCloudInstances.Count == 0)
                return;

            // for model entitlement check failure, delete own pcis only, leave the others alone
            if (SafeTransaction.GetShareModelViolation(document))
                deleteAll = false;

            // Create a list of point cloud instances that should be deleted.
            List<Element> elementsToDelete = new List<Element>(oldPointCloudInstances.Count);
            
            foreach (PointCloudInstance pc in oldPointCloudInstances)
            {
                ElementId typeElementId = pc.GetTypeId();
                // An instance qualifies when its type name is owned by the current user or when
                // deleteAll is set.
                if (IsOwned(((document.GetElement(typeElementId) as PointCloudType).Name)) || deleteAll)
                    elementsToDelete.Add(pc);
            }

            if (elementsToDelete.Count == 0)
                return;

            // The status stays Uninitialized when the transaction throws. An exception therefore
            // counts as a failed delete for the retry check below.
            TransactionStatus transactionResult = TransactionStatus.Uninitialized;
            try
            {
                using (SafeTransaction trans = new SafeTransaction(document, "delete point cloud"))
                {
                    trans.Start();
                    foreach (Element pc in elementsToDelete)
                    {
                        pc.Pinned = false;
                        document.Delete(pc.Id);
                    }
                    transactionResult = trans.Commit();
                }
            }
            catch (Exception)
            {
            }
            // The retry passes false, so the recursion goes at most one level deep. When the
            // owned-only attempt also fails, nothing further is tried.
            if (transactionResult != TransactionStatus.Committed && deleteAll)
            {
                // if deleting all failed, retry with own point clouds only.
                // this is a RECURSIVE call. Careful not to pass deleteAll = true here. Otherwise it will loop forever
                DeletePointCloudInstance(document, false);
            }
        }

        public static void UpdatePointCloudInstance(Document document)
        {
            if (document.IsReadOnly)
                return;

            // Grouping the delete and create transactions and assimilating them turns the rebuild
            // into a single undo step.
            using (TransactionGroup transGroup = new TransactionGroup(document, "_cwcbUpdatePointCloudInstance"))
            {
                bool transGroupStarted = false;
                try
                {
                    transGroup.Start();
                    transGroupStarted = true;
                    DeletePointCloudInstance(document, false);
                    CreatePointCloudInstance(document);
                    transGroup.Assimilate();
                }
                catch
                {
                    // RollBack is attempted only if Start succeeded. The original exception is
                    // then rethrown to the caller.
                    if (transGroupStarted)
                    {
                        transGroup.RollBack();
                    }
                    throw;
                }
            }
        }

        public static void HidePointCloudInstance(Document document, bool hide)
        {
            if (document.IsReadOnly)
                return;
            // Passing false includes point clouds from every engine, not just this add-in's.
            IList<PointCloudInstance> pcList = GetPointCloudInstances(document, false);
            if (pcList.Count == 0)
                return;

            // Create a list of elements that will be hidden.

            List<Element> elementsToHide = new List<Element>(pcList.Count);
            foreach (PointCloudInstance pc in pcList)
            {
                // Instances that the active view cannot hide are skipped. If none remain, no
                // transaction is opened.
                if (pc.CanBeHidden(document.ActiveView))
                    elementsToHide.Add(pc);
            }
            if (elementsToHide.Count == 0)
                return;

            // A failure while hiding or unhiding is swallowed, so the caller gets no signal either
            // way.
            try
            {
                using (SafeTransaction transaction = new SafeTransaction(document, "hide point cloud " + hide.ToString()))
                {
                    transaction.Start();

                    if (hide)
                        RevitVerUtil.HideElements(document.ActiveView, elementsToHide);
                    else
                        RevitVerUtil.UnhideElements(document.ActiveView, elementsToHide);

                    transaction.Commit();
                }
            }
            catch (Exception)
            {
            }
        }

        public static PointCloudInstance GetCurrentPointCloudInstance(Document document)
        {
            // Returns the first instance whose type name matches this process and user, or null
            // when none does.
            foreach (PointCloudInstance pc in GetPointCloudInstances(document))
            {
                ElementId typeElementId = pc.GetTypeId();
                string pcFile = (document.GetElement(typeElementId) as PointCloudType).Name;
                if (IsRuntime(pcFile))
                    return pc;
            }
            return null;
        }


        /*
         * returns all elements in document of type elementType
         */
        public static FilteredElementCollector EnumerableOfType(Document document, System.Type elementType)
        {
            // The collector is returned unevaluated, so callers iterate it or add more filters.
            FilteredElementCollector col = new FilteredElementCollector(document);
            col.WherePasses(new ElementClassFilter(elementType));
            return col;
        }

        /// <summary>
        /// With bAlrinorOnly an instance is kept only if its type has the CloudWorx engine; an
        /// instance without a type is always kept.
        /// </summary>
        public static IList<PointCloudInstance> GetPointCloudInstances(Document document, bool bAlrinorOnly = true)
        {
            List<string> allPcNames = new List<string>();

            List<PointCloudInstance> allFound = new List<PointCloudInstance>();
            // Iterate through every PointCloud instance
            // as long as node(s) from Alrinor, add to result set
            foreach (PointCloudInstance pcu in Util.GetElements<PointCloudInstance>(document))
            {
                // are they 3rd party point clouds?
                ElementId pcTypeId = pcu.GetTypeId();
                PointCloudType pcType = document.GetElement(pcTypeId) as PointCloudType;
                if (null != pcType)
                {
                    string engine = pcType.EngineIdentifier;
                    // The engine name is compared without regard to case. Other engines are
                    // skipped only when bAlrinorOnly is true.
                    if (bAlrinorOnly && (String.Compare(engine, "CloudWorx", /*ignoreCase*/true) != 0))
                        continue; ;
                }
                allFound.Add(pcu);
                // this next guy is for diagnostics
                allPcNames.Add(pcType.Name);
            }
            // The names are logged only when more than one instance was found.
            if (allPcNames.Count > 1)
            {
                CrLog.WriteLine2("Found {0} CW point cloud instances.", allPcNames.Count);
                int i = 0;
                foreach (string n in allPcNames)
                    CrLog.WriteLine2("  {0}: [{1}]", ++i, n);
            }
            return allFound;
        }

        /*
         * Get the first level named levelName or create one
         */
        public static Level GetOrCreateLevel(Document document, string levelName)
        {
            // Returns the first level whose name matches exactly, with case counting. A new level
            // is created only when none matches.
            foreach (Level level in Util.GetElements<Level>(document))
            {
                if (level.Name == levelName)
                {
                    return level;
                }
            }

            // if we get here, create one
            using (SafeTransaction trans = new SafeTransaction(document, "create level"))
            {
                trans.Start();
                // A created level sits at elevation 0.0 and is committed in its own transaction
                // before being returned.
                Level lev = Level.Create(document, 0.0);
                lev.Name = levelName;
                trans.Commit();
                return lev;
            }
        }
        /*
         * Check the existing levels to see if there is already one named newlevelname
         */
        public static bool VerifyLevelExisting(Document document, string newlevelname)
        {
            foreach (Level level in Util.GetElements<Level>(document))
            {
                if (level.Name == newlevelname)
                {
                    // A duplicate name shows the error box here before returning true, so callers
                    // need not report it themselves.
                    CrLog.MessageBox(ResManager.GetString(Resources.Error), ResManager.GetString(Resources.LevelNameExists));
                    return true;
                }
            }

            return false;
        }
    }
}
