/*
 * Persists one license record through a SubSonic-style active-record pattern and derives hashes
 * that tie the record's fields and its assigned instance together. An instance builds its
 * repository in Init, tracks which columns changed after loading, and Save picks insert or update
 * from the new flag. Static finders each build a fresh repository through GetRepo. In test mode
 * every instance and every static finder shares one static in-memory repository.
 * GenerateLicenseAuthenticator and ValidateLicenseAuthenticator must build the same field string,
 * and GenerateAssignmentKey and ValidateAssignmentKey must build the same input, for validation to
 * succeed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;
using GalmeZa.External.SubSonic.DataProviders;
using GalmeZa.External.SubSonic.Extensions;
using GalmeZa.External.SubSonic.Repository;
using GalmeZa.External.SubSonic.Schema;
using DotNetNuke.Common.Utilities;
using GalmeZa.BLL.License;
using static GalmeZa.BLL.License.LicenseManager;

namespace GalmeZa.Data
{
	/// <summary>
	/// Strongly-typed collection for the GDPRCookieConsentLicense class.
    /// </summary>
    [Serializable]
	public class GDPRCookieConsentLicense : IActiveRecord
	{
        #region Design time test support
        /// <summary>
        /// One in-memory repository shared by every instance and static call in test mode, so items
        /// added through Setup are what the finders return.
        /// </summary>
        private static TestRepository<GDPRCookieConsentLicense> _testRepo;
		public bool TestMode;

        /// <summary>
        /// Creates the shared test repository only once; later calls keep the existing items.
        /// </summary>
        private static void SetTestRepo(){
            _testRepo = _testRepo ?? new TestRepository<GDPRCookieConsentLicense>(new SiteSqlServerDB());
        }

        /// <summary>
        /// Drops all items queued by earlier Setup calls by replacing the shared repository with an
        /// empty one.
        /// </summary>
        public static void ResetTestRepo(){
            _testRepo = null;
            SetTestRepo();
        }
		
        /// <summary>
        /// Each item is added to the shared test repository as it stands, without changing its new
        /// or loaded flags.
        /// </summary>
        public static void Setup(List<GDPRCookieConsentLicense> testlist)
        {
			SetTestRepo();
            foreach (var item in testlist) {
                _testRepo._items.Add(item);
            }
        }
        public static void Setup(GDPRCookieConsentLicense item)
        {
            SetTestRepo();
            _testRepo._items.Add(item);
        }
		
        /// <summary>
        /// Adds the requested number of default-constructed records, so Setup(3) queues three items
        /// whose fields all hold default values; zero or a negative count adds nothing.
        /// </summary>
        public static void Setup(int testItems) 
        {
            SetTestRepo();
            for (int i = 0; i < testItems; i++) {
                var item = new GDPRCookieConsentLicense();
                _testRepo._items.Add(item);
            }
        }
        #endregion

		#region Identity & Dirty Helpers
		public bool IsNew()
		{
		    return _isNew;
		}

        public void SetIsLoaded(bool isLoaded)
        {
            _isLoaded = isLoaded;
        }

	    public void SetIsNew(bool isNew){
		    _isNew = isNew;
		}
        public bool IsLoaded()
        {
            return _isLoaded;
        }

        /// <summary>
        /// Changed columns are recorded only after the record has been loaded, so a freshly
        /// constructed record reports false here even after its properties are set.
        /// </summary>
        public bool IsDirty() {
            return _dirtyColumns.Count > 0;
        }

        public List<IColumn> GetDirtyColumns()
        {
            return _dirtyColumns;
        }
        #endregion
            
		#region Private Members		
		// late init repo
	    private IRepository<GDPRCookieConsentLicense> _repo;
        /// <summary>
        /// Schema table taken from the repository in Init; every property setter looks columns up
        /// in it, so setters cannot run before Init.
        /// </summary>
        ITable tbl;
		
        // flag for new/existing
		private bool _isNew;
        private bool _isLoaded;

        /// <summary>
        /// Holds each changed column at most once; Update writes only when this list is non-empty
        /// and then clears it.
        /// </summary>
        private List<IColumn> _dirtyColumns;
		private SiteSqlServerDB _db;
		
		#region Public Schema Accessors	
		public IList<IColumn> Columns {
			get {
				return tbl.Columns;
			}
		}
		#endregion
		
		#endregion

        #region .ctors
        /// <summary>
        /// Uses the given connection for both the repository and the commands, instead of the
        /// default site connection.
        /// </summary>
        public GDPRCookieConsentLicense(string connectionString, string providerName) {
			_db = new SiteSqlServerDB(connectionString, providerName);
            Init();
        }

        /// <summary>
        /// Shared by every constructor, so a record is never used before its repository, schema
        /// table and dirty list exist.
        /// </summary>
        void Init() {
            // A connection string of exactly "test", in any letter case, switches this instance to
            // the shared in-memory repository.
            TestMode = _db.DataProvider.ConnectionString.Equals("test",StringComparison.InvariantCultureIgnoreCase);

            // Created before the repository and table so that a setter cannot hit a null list.
            _dirtyColumns = new List<IColumn>();

            if (TestMode) {
                SetTestRepo();
                _repo = _testRepo;
            } else
            {
                _repo = new SubSonicRepository<GDPRCookieConsentLicense>(_db);
            }
            
            // Setters look up columns in this table, so it must be assigned before any property is
            // set, including object initializers, which run after the constructor.
            tbl = _repo.GetTable();
            // Every constructed record starts new, so its first Save goes through Add unless a
            // load or SetIsNew clears the flag.
            SetIsNew(true);
        }

        public GDPRCookieConsentLicense() {
			_db = new SiteSqlServerDB();
            Init();
        }

		/// <summary>
		/// Runs the default constructor first so the repository exists, then lets the repository
		/// fill this object from the first match; IsLoaded reports whether a row was found.
		/// </summary>
		public GDPRCookieConsentLicense(Expression<Func<GDPRCookieConsentLicense, bool>> expression):this()
		{
            SetIsLoaded(_repo.Load(this,expression));
		}
        #endregion
        
        
        #region Static Methods

        /// <summary>
        /// An empty or null connection string falls back to the default site database, so the
        /// parameterless overload can pass two empty strings.
        /// </summary>
        internal static IRepository<GDPRCookieConsentLicense> GetRepo(string connectionString, string providerName) {
            
            SiteSqlServerDB db;

            if (String.IsNullOrEmpty(connectionString))
                db = new SiteSqlServerDB();
            else
                db = new SiteSqlServerDB(connectionString, providerName);

            IRepository<GDPRCookieConsentLicense> _repo;

            // Test mode is taken from the database object here, while instances take it from the
            // connection string text in Init.
            if (db.TestMode) {
                SetTestRepo();
                _repo = _testRepo;
            }
            else {
                
                _repo = new SubSonicRepository<GDPRCookieConsentLicense>(db);
            }
            return _repo;
        }
        internal static IRepository<GDPRCookieConsentLicense> GetRepo() {
            return GetRepo("", "");
        }

        /// <summary>
        /// Returns null when nothing matches; otherwise the first match is marked loaded and not
        /// new, so later property changes are tracked and Save updates it instead of inserting it.
        /// </summary>
        public static GDPRCookieConsentLicense SingleOrDefault(Expression<Func<GDPRCookieConsentLicense, bool>> expression)
	    {
	        var results = GetRepo().Find(expression);
	        GDPRCookieConsentLicense single = null;
            if (results.Count() > 0)
            {
                single = results.ToList()[0];
                single.SetIsLoaded(true);
                single.SetIsNew(false);
            }

            return single;
        }
        public static GDPRCookieConsentLicense SingleOrDefault(Expression<Func<GDPRCookieConsentLicense, bool>> expression, string connectionString, string providerName)
        {
            var results = GetRepo(connectionString, providerName).Find(expression);
            GDPRCookieConsentLicense single = null;
            if (results.Count() > 0)
            {
                single = results.ToList()[0];
                single.SetIsLoaded(true);
                single.SetIsNew(false);
            }
            return single;
        }

		/// <summary>
		/// Builds a query over every record and applies the predicate to it; true when at least one
		/// record matches.
		/// </summary>
		public static bool Exists(Expression<Func<GDPRCookieConsentLicense,bool>> expression, string connectionString, string providerName) {
            return All(connectionString, providerName).Any(expression);
        }

        public static bool Exists(Expression<Func<GDPRCookieConsentLicense, bool>> expression)
        {
            return All().Any(expression);
        }

            
        public static IList<GDPRCookieConsentLicense> Find(Expression<Func<GDPRCookieConsentLicense, bool>> expression) 
        {
            return GetRepo().Find(expression).ToList();
        }

            
        public static IList<GDPRCookieConsentLicense> Find(Expression<Func<GDPRCookieConsentLicense, bool>> expression, string connectionString, string providerName) {
            return GetRepo(connectionString, providerName).Find(expression).ToList();
        }
        
            
        public static IQueryable<GDPRCookieConsentLicense> All(string connectionString, string providerName) {
            return GetRepo(connectionString, providerName).GetAll();
        }

        public static IQueryable<GDPRCookieConsentLicense> All()
        {
            return GetRepo().GetAll();
        }

        /// <summary>
        /// The sort column, the page index and the page size are passed through to the repository
        /// unchanged.
        /// </summary>
        public static PagedList<GDPRCookieConsentLicense> GetPaged(string sortBy, int pageIndex, int pageSize, string connectionString, string providerName) {
            return GetRepo(connectionString, providerName).GetPaged(sortBy, pageIndex, pageSize);
        }

        public static PagedList<GDPRCookieConsentLicense> GetPaged(string sortBy, int pageIndex, int pageSize)
        {
            return GetRepo().GetPaged(sortBy, pageIndex, pageSize);
        }

        public static PagedList<GDPRCookieConsentLicense> GetPaged(int pageIndex, int pageSize, string connectionString, string providerName) {
            return GetRepo(connectionString, providerName).GetPaged(pageIndex, pageSize);
        }

        public static PagedList<GDPRCookieConsentLicense> GetPaged(int pageIndex, int pageSize)
        {
            return GetRepo().GetPaged(pageIndex, pageSize);
        }
        #endregion

        
		#region Spec

	    /// <summary>
	    /// The key column name is also used by SetKeyValue to find the property it sets through
	    /// reflection.
	    /// </summary>
	    public string KeyName() {
            return "Id";
        }
        public object KeyValue() {
            return Id;
        }
        /// <summary>
        /// Null and DBNull values are ignored, so a key returned as DBNull leaves Id unchanged.
        /// </summary>
        public void SetKeyValue(object value) {
	        if (value != null && value != DBNull.Value)
	        {
                // Converts the incoming key, for example a 64-bit or decimal identity value, to
                // int before it is set on the Id property through reflection.
                var settable = value.ChangeTypeTo<int>();

                this.GetType().GetProperty(KeyName()).SetValue(this, settable, null);
            }
        }
	    
		public override string ToString()
	    {
            return SerialNumber.ToString();
        }

        /// <summary>
        /// Records of exactly this type are equal when their Id values match; any other object
        /// falls back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj != null && obj.GetType() == typeof(GDPRCookieConsentLicense))
            {
                return object.Equals(((GDPRCookieConsentLicense)obj).KeyValue(), this.KeyValue());
            }
            return base.Equals(obj);
        }
        
        /// <summary>
        /// The hash is the Id itself, so changing Id after a record is placed in a hash set or
        /// dictionary key changes where it belongs.
        /// </summary>
        public override int GetHashCode()
        {
            return Id; 
        }


	    public string DescriptorValue()
	    {
            return SerialNumber.ToString();
        }

        public string DescriptorColumn()
        {
            return "SerialNumber";
        }
        public static string GetKeyColumn()
        {
            return "Id";
        }
        public static string GetDescriptorColumn()
        {
            return "SerialNumber";
        }
        #endregion

		
		#region Foreign Keys
		
	
		/// <summary>
		/// Returns a GDPRCookieConsentInstanceCollection of GDPRCookieConsentInstance records
		/// from a GDPRCookieConsentLicense instance.
		/// </summary>
		public IQueryable<GDPRCookieConsentInstance> GDPRCookieConsentInstances
		{
			// Returns the instance records whose Id equals this license's InstanceId; when
			// InstanceId is null the filter compares against null.
			get { return GDPRCookieConsentInstance.GetRepo().GetAll().Where(items => items.Id == _InstanceId); }
		}
		
		#endregion

        #region Getters/Setters
		int _Id;
		public int Id {
            get  { return _Id; }
			set {
			    // Assigning the current value again changes nothing and marks nothing dirty.
			    if (_Id != value) {
			        _Id = value;

                    var col = tbl.Columns.SingleOrDefault(x => x.Name == "Id"); 
		   			
				    // The column is recorded only when it exists in the schema, is not already
				    // listed and the record was loaded, so edits made before a load are never
				    // written by Update.
				    if(col != null && !_dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) _dirtyColumns.Add(col);
				}
			}
		}
      
		int _LicenseType;
		public int LicenseType {
            get  { return _LicenseType; }
			set {
			    if (_LicenseType != value) {
			        _LicenseType = value;

                    var col = tbl.Columns.SingleOrDefault(x => x.Name == "LicenseType"); 
		   			
				    if(col != null && !_dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) _dirtyColumns.Add(col);
				}
			}
		}
      
		string _SerialNumber;
		public string SerialNumber {
            get  { return _SerialNumber; }
			set {
			    if (_SerialNumber != value) {
			        _SerialNumber = value;

                    var col = tbl.Columns.SingleOrDefault(x => x.Name == "SerialNumber"); 
		   			
				    if(col != null && !_dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) _dirtyColumns.Add(col);
				}
			}
		}
      
		int? _AddOnName;
		public int? AddOnName {
            get  { return _AddOnName; }
			set {
			    if (_AddOnName != value) {
			        _AddOnName = value;

                    var col = tbl.Columns.SingleOrDefault(x => x.Name == "AddOnName"); 
		   			
				    if(col != null && !_dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) _dirtyColumns.Add(col);
				}
			}
		}
      
		DateTime? _LicenseExpiry;
		public DateTime? LicenseExpiry {
            get  { return _LicenseExpiry; }
			set {
			    if (_LicenseExpiry != value) {
			        _LicenseExpiry = value;

                    var col = tbl.Columns.SingleOrDefault(x => x.Name == "LicenseExpiry"); 
		   			
				    if(col != null && !_dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) _dirtyColumns.Add(col);
				}
			}
		}
      
		int? _Version;
		public int? Version {
            get  { return _Version; }
			set {
			    if (_Version != value) {
			        _Version = value;

                    var col = tbl.Columns.SingleOrDefault(x => x.Name == "Version"); 
		   			
				    if(col != null && !_dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) _dirtyColumns.Add(col);
				}
			}
		}
      
		string _LicenseAuthenicator;
		public string LicenseAuthenicator {
            get  { return _LicenseAuthenicator; }
			set {
			    if (_LicenseAuthenicator != value) {
			        _LicenseAuthenicator = value;

                    var col = tbl.Columns.SingleOrDefault(x => x.Name == "LicenseAuthenicator"); 
		   			
				    if(col != null && !_dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) _dirtyColumns.Add(col);
				}
			}
		}
      
		string _IV;
		public string IV {
            get  { return _IV; }
			set {
			    if (_IV != value) {
			        _IV = value;

                    var col = tbl.Columns.SingleOrDefault(x => x.Name == "IV"); 
		   			
				    if(col != null && !_dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) _dirtyColumns.Add(col);
				}
			}
		}
      
		int? _InstanceId;
		public int? InstanceId {
            get  { return _InstanceId; }
			set {
			    if (_InstanceId != value) {
			        _InstanceId = value;

                    var col = tbl.Columns.SingleOrDefault(x => x.Name == "InstanceId"); 
		   			
				    if(col != null && !_dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) _dirtyColumns.Add(col);
				}
			}
		}
      
		string _AssignmentKey;
		public string AssignmentKey {
            get  { return _AssignmentKey; }
			set {
			    if (_AssignmentKey != value) {
			        _AssignmentKey = value;

                    var col = tbl.Columns.SingleOrDefault(x => x.Name == "AssignmentKey"); 
		   			
				    if(col != null && !_dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) _dirtyColumns.Add(col);
				}
			}
		}
        #endregion

        #region Typed Columns

        /// <summary>
        /// In test mode an empty provider command is returned instead of SQL built from this
        /// record.
        /// </summary>
        public DbCommand GetUpdateCommand()
        {
            if (TestMode)
            {
                return _db.DataProvider.CreateCommand();
            }
            return this.ToUpdateQuery(_db.Provider).GetCommand().ToDbCommand();
        }

        public DbCommand GetInsertCommand() {
            if (TestMode) {
                return _db.DataProvider.CreateCommand();
            }
            return this.ToInsertQuery(_db.Provider).GetCommand().ToDbCommand();
		}

        public DbCommand GetDeleteCommand() {
            if (TestMode) {
                return _db.DataProvider.CreateCommand();
            }
            return this.ToDeleteQuery(_db.Provider).GetCommand().ToDbCommand();
        }

		public void Update() {
			Update(_db.DataProvider);
		}

		/// <summary>
		/// Does nothing for a record with no changed columns, which includes every record that was
		/// never loaded.
		/// </summary>
		public void Update(IDataProvider provider) {
		    if (_dirtyColumns.Count > 0) {
                _repo.Update(this, provider);
                // Cleared only after the repository update returns, so a failed update leaves the
                // columns marked for a retry.
                _dirtyColumns.Clear();
            }
        }

        public void Add() {
			Add(_db.DataProvider);
		}

		public void Add(IDataProvider provider) {
			if (KeyValue() == null) {
                var key = _repo.Add(this, provider);
                SetKeyValue(key);
            } else {
				_repo.Add(this, provider);
            }
            // Clears the new flag so a following Save on the same object goes through Update.
            SetIsNew(false);
        }
        
        public void Save()
        {
            Save(_db.DataProvider);
        }

        /// <summary>
        /// The new flag alone picks the path: true inserts through Add, false updates only the
        /// changed columns.
        /// </summary>
        public void Save(IDataProvider provider)
        {
            if (_isNew)
            {
                Add(provider);
            }
            else
            {
                Update(provider);
            }
        }
        
	    /// <summary>
	    /// Deletes by the current Id through this instance's repository.
	    /// </summary>
	    public void Delete(IDataProvider provider) {
	        _repo.Delete(KeyValue());
        }

	    public void Delete() {
	        Delete(_db.DataProvider);
	    }
        
        /// <summary>
        /// Removes every record that matches the predicate, through a repository on the default
        /// connection.
        /// </summary>
        public static void Delete(Expression<Func<GDPRCookieConsentLicense, bool>> expression) {
            GetRepo().DeleteMany(expression);
        }

        #endregion
        
        #region Load from IDataReader
        public void Load(IDataReader rdr) {
            Load(rdr, true);
        }

        /// <summary>
        /// Only the reader's next row is read; by default the reader is disposed afterwards.
        /// </summary>
        public void Load(IDataReader rdr, bool closeReader) {
            if (rdr.Read()) {
                try {
                    rdr.Load(this);
                    SetIsNew(false);
                    SetIsLoaded(true);
                } catch {
                    // A mapping failure leaves the record marked as not loaded, disposes the
                    // reader when requested and rethrows the original exception.
                    SetIsLoaded(false);
                    if(closeReader)
                        rdr.Dispose();
                    throw;
                }
            }
			else
			{
				// An empty reader leaves the new flag unchanged and marks the record as not
				// loaded.
				SetIsLoaded(false);
			}

            if(closeReader)
                rdr.Dispose();
        }
        #endregion

        #region GetFirstAvailableInstance
        /// <summary>
        /// A license is available while it has no InstanceId; returns null when every license is
        /// assigned, and no ordering is applied before the first match is taken.
        /// </summary>
        public static GDPRCookieConsentLicense GetFirstAvailableLicense()
        {
            return GDPRCookieConsentLicense.All().Where(l => l.InstanceId == null).FirstOrDefault();
        }
        #endregion

        #region GenerateTrialLicense
        // license trial time limit
        private const int TRIAL_TIME_LIMIT = 14;

        /// <summary>
        /// Generates a 14 day trial license.
        /// </summary>
        public static void GenerateTrialLicense(int portalId)
        {
            // A new GUID serial and an expiry fourteen days from now in local time; the add-on
            // name and version are left null, so they add nothing to the authenticator string.
            GDPRCookieConsentLicense license = new GDPRCookieConsentLicense()
            {
                LicenseType = (int)LicenseManager.LicenseType.TrialLicense,
                SerialNumber = Guid.NewGuid().ToString(),
                LicenseExpiry = DateTime.Now.AddDays(14),
                AddOnName = null,
                Version = null,
            };
            // Sets IV and the authenticator, then saves, which inserts the new record and clears
            // its new flag.
            license.GenerateLicenseAuthenticator();
            // The record is no longer new at this point, so this call takes the Update path, which
            // writes only if columns were marked dirty.
            license.Save();
            string errorMessage;
            // Attaches the record by its Id; the error message returned through the out parameter
            // is not used.
            LicenseManager.AttachLicenseToModule(portalId, license.Id, out errorMessage);
        }
        #endregion

        #region GenerateAssignmentKeyForLicense
        /// <summary>
        /// Generates the assignment key for the license
        /// </summary>
        /// <param name="storeInstanceGuid"></param>
        /// <returns></returns>
        public string GenerateAssignmentKey(string storeInstanceGuid)
        {
            // The authenticator text and the store instance GUID are joined with no separator
            // before they are encoded as UTF-8.
            byte[] licenseAuthBytes = Encoding.UTF8.GetBytes(string.Format("{0}{1}", this.LicenseAuthenicator, storeInstanceGuid));
            // The salt bytes follow the text bytes, and the Base64 text of the SHA-256 digest of
            // the result is returned; ValidateAssignmentKey rebuilds the same input to check it.
            byte[] mergedBytes = Combine(licenseAuthBytes, licenseSalt);
            return Convert.ToBase64String(SHA256.Create().ComputeHash(mergedBytes));
        }
        #endregion

        #region ValidateAssignmentKey
        /// <summary>
        /// Validates that the assignment key is accurate.
        /// </summary>
        /// <returns></returns>
        public bool ValidateAssignmentKey()
        {
            try
            {
                // A license with no InstanceId is not assigned, so it passes without a check.
                if (this.InstanceId.HasValue)
                {
                    // Any exception, including one raised while looking up the instance or reading
                    // its GUID, is caught below and reported as false.
                    var instance = GDPRCookieConsentInstance.SingleOrDefault(s => s.Id == this.InstanceId.Value);
                    byte[] licenseAuthBytes = Encoding.UTF8.GetBytes(string.Format("{0}{1}", this.LicenseAuthenicator, instance.StoreInstanceGuid));
                    byte[] mergedBytes = Combine(licenseAuthBytes, licenseSalt);
                    // Recomputes the key in the same way as GenerateAssignmentKey and compares it
                    // with the stored key.
                    return Convert.ToBase64String(SHA256.Create().ComputeHash(mergedBytes)).Equals(this.AssignmentKey, StringComparison.InvariantCulture);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region GenerateLicenseAuthenticator
        /// <summary>
        /// Generates the authenicator
        /// </summary>
        public void GenerateLicenseAuthenticator()
        {
            // The IV is the Base64 SHA-256 digest of the current local time in the sortable "s"
            // pattern, which has one-second resolution, so two calls in the same second produce
            // the same IV.
            byte[] dateBytes = Encoding.UTF8.GetBytes(DateTime.Now.ToString("s"));
            this.IV = Convert.ToBase64String(SHA256.Create().ComputeHash(dateBytes));

            // A null expiry stays null and adds nothing to the string; a set expiry is formatted
            // with en-US culture, so the text does not depend on the thread's culture.
            string expiryStr = null;
            if (this.LicenseExpiry.HasValue)
            {
                expiryStr = this.LicenseExpiry.Value.ToString(new System.Globalization.CultureInfo("en-US"));
            }

            // The fields are joined with no separators and nulls add nothing; for example type 1,
            // serial "abc", null add-on, expiry and version, and IV "xyz" give "1abcxyz".
            string licenseStr = string.Format("{0}{1}{2}{3}{4}{5}", this.LicenseType,
                    this.SerialNumber,
                    this.AddOnName,
                    expiryStr,
                    this.Version,
                    this.IV);

            // The same text is encoded twice: once to be hashed as it is, and once as the source
            // for the byte-by-byte XOR below.
            byte[] licenseBytes = Encoding.UTF8.GetBytes(licenseStr);
            byte[] xorBytes = Encoding.UTF8.GetBytes(licenseStr);

            // The XOR output is as long as the salt, and the loop reads the encoded string at
            // every salt index, so the string must encode to at least as many bytes as the salt or
            // an index exception is thrown.
            byte[] saltedBytes = new byte[licenseSalt.Length];
            for (int i = 0; i < saltedBytes.Length; i++)
            {
                saltedBytes[i] = (byte)(xorBytes[i] ^ licenseSalt[i]);
            }

            // The full string bytes come first, followed by the XOR bytes, and the whole array is
            // hashed with SHA-256.
            byte[] mergedBytes = Combine(licenseBytes, saltedBytes);

            SHA256 sha265 = SHA256.Create();
            // This setter does not mark the column dirty unless the record was loaded, which
            // decides whether the Save below writes the field.
            this.LicenseAuthenicator = Convert.ToBase64String(sha265.ComputeHash(mergedBytes));
            // Saves through the new or update path, depending on the record's new flag.
            this.Save();
        }
        #endregion

        #region ValidateLicenseAuthenticator
        /// <summary>
        /// Validates that the license authenticator is accurate.
        /// </summary>
        /// <returns></returns>
        public bool ValidateLicenseAuthenticator()
        {
            try
            {
                // Must format the expiry exactly as GenerateLicenseAuthenticator does, or the
                // recomputed hash cannot match.
                string expiryStr = null;
                if (this.LicenseExpiry.HasValue)
                {
                    expiryStr = this.LicenseExpiry.Value.ToString(new System.Globalization.CultureInfo("en-US"));
                }

                // Uses the stored IV instead of the current time, so the string matches the one
                // built when the authenticator was generated.
                string licenseStr = string.Format("{0}{1}{2}{3}{4}{5}", this.LicenseType,
                        this.SerialNumber,
                        this.AddOnName,
                        expiryStr,
                        this.Version,
                        this.IV);

                byte[] licenseBytes = Encoding.UTF8.GetBytes(licenseStr);
                byte[] xorBytes = Encoding.UTF8.GetBytes(licenseStr);

                byte[] saltedBytes = new byte[licenseSalt.Length];
                for (int i = 0; i < saltedBytes.Length; i++)
                {
                    saltedBytes[i] = (byte)(xorBytes[i] ^ licenseSalt[i]);
                }

                // Same order as in generation: the full string bytes, then the XOR bytes.
                byte[] mergedBytes = Combine(licenseBytes, saltedBytes);

                // Compares the Base64 text ignoring letter case.
                return Convert.ToBase64String(SHA256.Create().ComputeHash(mergedBytes)).Equals(this.LicenseAuthenicator, StringComparison.InvariantCultureIgnoreCase);
            }
            catch (Exception)
            {
                // Any failure, such as the index exception when the string is shorter than the
                // salt, is reported as an invalid authenticator.
                return false;
            }
        }
        #endregion

        #region License Salt
        /// <summary>
        /// Fixed bytes mixed into both the authenticator and the assignment key hashes; changing
        /// them makes every stored authenticator and assignment key fail validation.
        /// </summary>
        private static readonly byte[] licenseSalt = Encoding.UTF8.GetBytes("LICENSE_SALT_PLACEHOLDER");
        #endregion

        #region Combine
        /// <summary>
        /// Joins the arrays in argument order into one new array; for example arrays of lengths 3
        /// and 2 give 5 bytes, the second copied at offset 3.
        /// </summary>
        private byte[] Combine(params byte[][] arrays)
        {
            byte[] ret = new byte[arrays.Sum(a => a.Length)];
            int offset = 0;
            foreach (byte[] data in arrays)
            {
                Buffer.BlockCopy(data, 0, ret, offset, data.Length);
                offset += data.Length;
            }
            return ret;
        }
        #endregion

        #region ValidateLicenseVersion
        /// <summary>
        /// Validates that the license version major number is equal to or greater than the 
        /// version of the GalmeZa module.
        /// </summary>
        /// <returns></returns>
        public bool ValidateLicenseVersion()
        {
            // A license with no version passes.
            if (this.Version.HasValue)
            {
                // This local variable holds the executing assembly's version; the license's own
                // value is still read through this.Version.
                var Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                // Passes when the license version is at least the assembly's major number; for
                // example an assembly major of 3 fails a license version of 2 and passes 3 or 4.
                return (Version.Major <= this.Version.Value);
            }
            return true;
        }
        #endregion
    }
}
