using System;
using System.Collections;
using System.Data.SqlClient;

namespace Obvifen.PRIVAVEX.DataAccess
{
    /// <summary>
    /// Contains a list of localized constants.
    /// </summary>
    internal sealed class LocalizedObjects : Hashtable
    {
        #region Private Methods.
        /// <summary>
        /// Default constructor.
        /// </summary>
        private LocalizedObjects()	{}
        #endregion

        #region Shared Methods.
        /// <summary>
        /// Gets an instance reference of this class.  If an instance has not been
        /// previously created this will call the private constructor.
        /// </summary>
        public static LocalizedObjects Instance
        {
            get
            {
                // The volatile field lets this unlocked check skip the lock once the table has
                // been published.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            // Fill a local first and publish it only after Load returns, so other
                            // threads never see a half-filled table. If Load throws, instance
                            // stays null and the next call tries again.
                            LocalizedObjects loaded = new LocalizedObjects();
                            loaded.Load();
                            instance = loaded;
                        }
                    }
                }
                return instance;
            }
        }
        #endregion

        #region Values
        /// <summary>
        /// The name of the SP that will get the data.
        /// </summary>
        private string SP_GETALLNAME
        {
            get { return "[LoyaltyHQ].[GetLocalizedObjectListAll]";	}
        }
        /// <summary>
        /// The name of the field the means the name column in the database.
        /// </summary>
        private const string LOCALIZEDOBJECTNAME = "Name";
        /// <summary>
        /// Name of the localizable flag column.
        /// </summary>
        private const string LOCALIZABLEFLAG = "LocalizableFl";
        #endregion
        #region Internal Methods.
        /// <summary>
        /// Gets the information out of the database.
        /// </summary>
        private void Load()
        {
            string currentProcedure = "";
            SqlDataReader reader = null;
            SqlAccessor accessor = null;
            ArrayList spVariables = null;

            try
            {
                currentProcedure = "Creating instances of objects";
                accessor = new SqlAccessor();

                currentProcedure = "Retrieving data";
                spVariables = new ArrayList();
                reader = accessor.RunSPReturnDataReader(SP_GETALLNAME, ref spVariables);
                
                // With no reader the table stays empty, and every object then reads as not
                // localizable.
                if (reader != null)
                    Fill(reader);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                spVariables = null;
                accessor = null;
                // The reader is closed here even when Fill throws partway through the rows.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
            }

        }

        /// <summary>
        /// This procedure will take a reader and use it to fill the object.
        /// </summary>
        private void Fill(SqlDataReader reader)
        {
            string currentSection = "";

            try
            {
                currentSection = "Filling Localized objects.";
                while (reader.Read())
                {
                    // Hashtable.Add throws on a duplicate key, so two rows with the same Name
                    // abort the whole load. The flag is stored boxed and is unboxed in
                    // IsObjectLocalizable.
                    base.Add(SqlAccessor.GetStringValue(reader, LOCALIZEDOBJECTNAME), SqlAccessor.GetBoolValue(reader, LOCALIZABLEFLAG));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Returns whether or not the object is localizable.
        /// </summary>
        public bool IsObjectLocalizable(string objectName)
        {
            // A name with no row counts as not localizable. A null name makes
            // Hashtable.ContainsKey throw rather than return false.
            return this.ContainsKey(objectName) && (bool)this[objectName];

        }
        #endregion
        #region Static Members.
        /// <summary>
        /// An instance reference to the localized objects collection that can be
        /// used without reloading.
        /// </summary>
        private static volatile LocalizedObjects instance = null;
        /// <summary>
        /// This helps ensure thread safety (Double null check idiom), will make sure that only one thread accesses the instance only when its  null.
        /// </summary>
        private static object syncRoot = new Object();
        #endregion
    }
}
