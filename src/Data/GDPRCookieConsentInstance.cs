/*
 * Maps rows of the GDPRCookieConsentInstance table to objects that can load, insert, update and
 * delete themselves, and offers static query helpers over the same table. Each static helper gets
 * a repository from GetRepo, which returns the static in-memory test repository when the database
 * reports test mode and otherwise a SubSonic repository. Instances pick their repository in Init
 * by checking whether the connection string equals "test". Property setters record changed columns
 * only after the object is marked loaded. Save inserts or updates depending on the new flag, and
 * Update writes nothing unless some column is dirty.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using GalmeZa.External.SubSonic.Schema;
using GalmeZa.External.SubSonic.DataProviders;
using GalmeZa.External.SubSonic.Query;
using GalmeZa.External.SubSonic.Repository;
using GalmeZa.External.SubSonic.Extensions;


/// <summary>
/// A class which represents the GDPRCookieConsentInstance table in the Site Data Database.
/// </summary>
namespace GalmeZa.Data
{
    /// <summary>
    /// One object stands for one row, keyed by the integer Id and described by StoreInstanceGuid.
    /// </summary>
    public class GDPRCookieConsentInstance: IActiveRecord
    {
        #region Built-in testing
        /// <summary>
        /// A single in-memory repository is shared by every instance and static helper running in
        /// test mode; it is created lazily and kept between calls.
        /// </summary>
        static GalmeZa.External.SubSonic.Repository.TestRepository<GDPRCookieConsentInstance> _testRepo;
        
        
        static void SetTestRepo(){
            // Once created, the repository is reused, so items added through Setup stay visible to
            // later test-mode queries.
            _testRepo = _testRepo ?? new GalmeZa.External.SubSonic.Repository.TestRepository<GDPRCookieConsentInstance>(new SiteSqlServerDB());
        }
        /// <summary>
        /// Discards every item held by the test repository by replacing it with a fresh one.
        /// </summary>
        public static void ResetTestRepo(){
            _testRepo = null;
            SetTestRepo();
        }
        /// <summary>
        /// Adds each listed item to the test repository without checking TestMode, so only
        /// test-mode callers will see them.
        /// </summary>
        public static void Setup(List<GDPRCookieConsentInstance> testlist)
        {
            SetTestRepo();
            foreach (GDPRCookieConsentInstance item in testlist) {
                _testRepo._items.Add(item);
            }
        }

        public static void Setup(GDPRCookieConsentInstance item) {
            SetTestRepo();
            _testRepo._items.Add(item);
        }
        
        /// <summary>
        /// Adds testItems blank instances; zero or a negative count adds none. Each blank instance
        /// runs the default constructor and its Init.
        /// </summary>
        public static void Setup(int testItems){
            SetTestRepo();
            for(int i =0; i < testItems; i++){
                GDPRCookieConsentInstance item = new GDPRCookieConsentInstance();
                _testRepo._items.Add(item);
            }
        }
        public bool TestMode; 
        #endregion
        
        /// <summary>
        /// True after Init, and cleared by Add, by a successful Load and by SingleOrDefault. Save
        /// reads it to choose between insert and update.
        /// </summary>
        private bool _isNew;
        public bool IsNew()
        {
            return _isNew;
        }
        public void SetIsNew(bool isNew)
        {
            _isNew = isNew;
        }
        
        /// <summary>
        /// Gates dirty tracking: the property setters record a changed column only while this is
        /// true.
        /// </summary>
        private bool _isLoaded;
        public bool IsLoaded()
        {
            return _isLoaded;
        }
        public void SetIsLoaded(bool isLoaded)
        {
            _isLoaded = isLoaded;
        }
        public bool IsDirty(){
            return _dirtyColumns.Count > 0;
        }
        
        private List<IColumn> _dirtyColumns;
        public List<IColumn> GetDirtyColumns() {
            return _dirtyColumns;
        }

        private SiteSqlServerDB _db;
        
        /// <summary>
        /// Every constructor must run this before any property is set, because the setters use tbl
        /// and _dirtyColumns.
        /// </summary>
        private void Init()
        {
            // The comparison ignores case, so "TEST" also selects the test repository.
            TestMode = _db.DataProvider.ConnectionString.Equals("test", StringComparison.InvariantCultureIgnoreCase);
            
            _dirtyColumns = new List<IColumn>();
            
            if (TestMode)
            {
                SetTestRepo();
                _repo = _testRepo;
            }
            else
                _repo = new GalmeZa.External.SubSonic.Repository.SubSonicRepository<GDPRCookieConsentInstance>(_db);

            // The setters look up their column by name in this table's column list.
            tbl = _repo.GetTable();

            // A fresh object counts as new, so Save inserts it unless a load or Add clears the
            // flag.
            SetIsNew(true);
        }
        public GDPRCookieConsentInstance()
        {
            _db = new SiteSqlServerDB();
            Init();   
        }

        public GDPRCookieConsentInstance(string connectionString, string providerName)
        {
            _db = new SiteSqlServerDB(connectionString, providerName);
            Init();   
        }
        
        IRepository<GDPRCookieConsentInstance> _repo;
        public IList<IColumn> Columns{
            get{
                return tbl.Columns;
            }
        }
        ITable tbl;
        /// <summary>
        /// Runs the default constructor first so the repository exists. IsLoaded then holds the
        /// result reported by the repository's Load.
        /// </summary>
        public GDPRCookieConsentInstance(Expression<Func<GDPRCookieConsentInstance, bool>> expression) : this()
        {
            SetIsLoaded( _repo.Load(this, expression) );
        }
        
        /// <summary>
        /// A null or empty connectionString falls back to the default database and ignores
        /// providerName. Test mode here comes from the database's TestMode property rather than
        /// from the string comparison in Init.
        /// </summary>
        internal static IRepository<GDPRCookieConsentInstance> GetRepo(string connectionString, string providerName)
        {
            SiteSqlServerDB db;
            if (String.IsNullOrEmpty(connectionString))
                db = new SiteSqlServerDB();
            else
                db = new SiteSqlServerDB(connectionString, providerName);

            if (db.TestMode) 
            {
                SetTestRepo();
                return _testRepo;
            }

            return new GalmeZa.External.SubSonic.Repository.SubSonicRepository<GDPRCookieConsentInstance>(db);
        }
        
        internal static IRepository<GDPRCookieConsentInstance> GetRepo()
        {
            return GetRepo("","");
        }
        /// <summary>
        /// When several rows match, the first is returned; when none match, the result is null. The
        /// returned object is marked loaded and not new, so a later Save updates it.
        /// </summary>
        public static GDPRCookieConsentInstance SingleOrDefault(Expression<Func<GDPRCookieConsentInstance, bool>> expression) 
        {
            var results = GetRepo().Find(expression);
            GDPRCookieConsentInstance single = null;
            if (results.Count() > 0) {
                single = results.ToList()[0];
                single.SetIsLoaded(true);
                single.SetIsNew(false);
            }
            return single;
        }
        public static GDPRCookieConsentInstance SingleOrDefault(Expression<Func<GDPRCookieConsentInstance, bool>> expression, string connectionString, string providerName) 
        {
            var results = GetRepo(connectionString,providerName).Find(expression);
            GDPRCookieConsentInstance single = null;
            if(results.Count() > 0){
                single = results.ToList()[0];
                single.SetIsLoaded(true);
                single.SetIsNew(false);
            }
            return single;
        }
        /// <summary>
        /// Runs Any over the full queryable, letting the repository evaluate the predicate.
        /// </summary>
        public static bool Exists(Expression<Func<GDPRCookieConsentInstance, bool>> expression, string connectionString, string providerName)
        {
            return GDPRCookieConsentInstance.All(connectionString, providerName).Any(expression);
        }
        public static bool Exists(Expression<Func<GDPRCookieConsentInstance, bool>> expression)
        {
            return GDPRCookieConsentInstance.All().Any(expression);
        }
        public static IList<GDPRCookieConsentInstance> Find(Expression<Func<GDPRCookieConsentInstance, bool>> expression) 
        {
            return GetRepo().Find(expression).ToList();
        }
        public static IList<GDPRCookieConsentInstance> Find(Expression<Func<GDPRCookieConsentInstance, bool>> expression, string connectionString, String providerName)
        {
            return GetRepo(connectionString, providerName).Find(expression).ToList();
        }
        public static IQueryable<GDPRCookieConsentInstance> All(string connectionString, string providerName) 
        {
            return GetRepo(connectionString, providerName).GetAll();
        }
        public static IQueryable<GDPRCookieConsentInstance> All() 
        {
            return GetRepo().GetAll();
        }
        /// <summary>
        /// The paging overloads forward sort column, page index and page size unchanged to the
        /// repository.
        /// </summary>
        public static PagedList<GDPRCookieConsentInstance> GetPaged(string sortBy, int pageIndex, int pageSize, string connectionString, string providerName) 
        {
            return GetRepo(connectionString, providerName).GetPaged(sortBy, pageIndex, pageSize);
        }
        public static PagedList<GDPRCookieConsentInstance> GetPaged(string sortBy, int pageIndex, int pageSize) 
        {
            return GetRepo().GetPaged(sortBy, pageIndex, pageSize);
        }
        public static PagedList<GDPRCookieConsentInstance> GetPaged(int pageIndex, int pageSize, string connectionString, string providerName) 
        {
            return GetRepo(connectionString, providerName).GetPaged(pageIndex, pageSize);
        }
        public static PagedList<GDPRCookieConsentInstance> GetPaged(int pageIndex, int pageSize) 
        {
            return GetRepo().GetPaged(pageIndex, pageSize);
        }
        
        #region Keys
        
        public string KeyName()
        {
            return "Id";
        }
        public object KeyValue()
        {
            return this.Id;
        }
        
        /// <summary>
        /// Null and DBNull are ignored. Any other value is converted to int and assigned through
        /// the Id property by reflection, so the Id setter's dirty tracking still applies; for
        /// example, a returned decimal 42 becomes Id 42.
        /// </summary>
        public void SetKeyValue(object value)
        {
            if (value != null && value != DBNull.Value) 
            {
                var settable = value.ChangeTypeTo<int>();
                this.GetType().GetProperty(KeyName()).SetValue(this, settable, null);
            }
        }
        
        /// <summary>
        /// Returns the descriptor value, StoreInstanceGuid, not the key.
        /// </summary>
        public override string ToString()
        {
            return StoreInstanceGuid.ToString();
        }
        
        /// <summary>
        /// Objects of exactly this type compare by boxed key value, so two instances with Id 5 are
        /// equal. Any other object falls back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj != null && obj.GetType() == typeof(GDPRCookieConsentInstance))
                return object.Equals(((GDPRCookieConsentInstance)obj).KeyValue(), this.KeyValue());

            return base.Equals(obj);
        }
        /// <summary>
        /// Hashes by Id, matching the key-based Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Id;
        }
        #endregion
        #region Descriptor
        public string DescriptorValue()
        {
            return StoreInstanceGuid.ToString();
        }

        public string DescriptorColumn()
        {
            return "StoreInstanceGuid";
        }
        public static string GetKeyColumn()
        {
            return "Id";
        }
        public static string GetDescriptorColumn()
        {
            return "StoreInstanceGuid";
        }
        #endregion
        
        #region Foreign Keys
        
        
	    
	    /// <summary>
	    /// Returns a GDPRCookieConsentLicenses ActiveList object related to this GDPRCookieConsentInstance
	    /// 
	    /// </summary>
	    public IQueryable<GDPRCookieConsentLicense> GDPRCookieConsentLicenses
	    {
		    // Builds a deferred query over the license repository on the default connection. The
		    // lambda reads _Id through this object, so the filter uses the Id current when the
		    // query is enumerated.
		    get
		    {
			    return GDPRCookieConsentLicense.GetRepo().GetAll().Where(x=>x.InstanceId == _Id);
		    }
	    }
	    
	
	
	
	#endregion
	
	#region ' Fetch Properties '

	
	int _Id;
	public int Id
	{
		get { return _Id; }
		set
		{
			// Writing the same value does nothing. A changed value adds the column once, and only
			// when loaded; for example, setting PortalId on a fresh object marks nothing, so
			// Update would skip it.
			if(_Id != value)
			{
				_Id = value;
				var col = tbl.Columns.SingleOrDefault(x=>x.Name == "Id");
				if(col != null){
				    if(_dirtyColumns.Any(x=>x.Name == col.Name)==false && _isLoaded)
				        _dirtyColumns.Add(col);
				}
			}
		}
	}
	  

	int _PortalId;
	public int PortalId
	{
		get { return _PortalId; }
		set
		{
			if(_PortalId != value)
			{
				_PortalId = value;
				var col = tbl.Columns.SingleOrDefault(x=>x.Name == "PortalId");
				if(col != null){
				    if(_dirtyColumns.Any(x=>x.Name == col.Name)==false && _isLoaded)
				        _dirtyColumns.Add(col);
				}
			}
		}
	}
	  

	string _StoreInstanceGuid;
	public string StoreInstanceGuid
	{
		get { return _StoreInstanceGuid; }
		set
		{
			// Strings compare by value here, so assigning an equal string does not mark the column
			// dirty.
			if(_StoreInstanceGuid != value)
			{
				_StoreInstanceGuid = value;
				var col = tbl.Columns.SingleOrDefault(x=>x.Name == "StoreInstanceGuid");
				if(col != null){
				    if(_dirtyColumns.Any(x=>x.Name == col.Name)==false && _isLoaded)
				        _dirtyColumns.Add(col);
				}
			}
		}
	}
	  
	#endregion
    
    /// <summary>
    /// In test mode each command builder returns an empty provider command; otherwise it builds the
    /// statement from the current field values.
    /// </summary>
    public DbCommand GetUpdateCommand() {
        if(TestMode)
            return _db.DataProvider.CreateCommand();
        else
            return this.ToUpdateQuery(_db.Provider).GetCommand().ToDbCommand();
    }
    public DbCommand GetInsertCommand() {
        if(TestMode)
            return _db.DataProvider.CreateCommand();
        else
            return this.ToInsertQuery(_db.Provider).GetCommand().ToDbCommand();
    }
    public DbCommand GetDeleteCommand() {
        if(TestMode)
            return _db.DataProvider.CreateCommand();
        else
            return this.ToDeleteQuery(_db.Provider).GetCommand().ToDbCommand();
    }
    
    #region IActiveRecord
    public void Update()
    {
        Update(_db.DataProvider);
    }
    /// <summary>
    /// Does nothing when no column is dirty. After writing through the repository it clears the
    /// list, so a second call writes nothing until another property changes.
    /// </summary>
    public void Update(IDataProvider provider)
    {
        if (_dirtyColumns.Count > 0)
        {
            _repo.Update(this, provider);
            _dirtyColumns.Clear();
        }
    }

    public void Add()
    {
        Add(_db.DataProvider);
    }
    public void Add(IDataProvider provider)
    {
        if (this.KeyValue() == null)
        {
            var newKey = _repo.Add(this, provider);
            SetKeyValue(newKey);
        }
        else
            _repo.Add(this, provider);
        // Once inserted, the object is no longer new, so the next Save takes the update path.
        SetIsNew(false);
    }

    public void Save()
    {
        Save(_db.DataProvider);
    }
    /// <summary>
    /// The choice rests only on the new flag, not on whether the object has a key.
    /// </summary>
    public void Save(IDataProvider provider)
    {
        if (this._isNew)
            Add(provider);
        else
            Update(provider);
    }


    /// <summary>
    /// Removes the row whose key equals KeyValue through the repository.
    /// </summary>
    public void Delete(IDataProvider provider)
    {
        _repo.Delete(this.KeyValue());
    }

    public void Delete()
    {
        this.Delete(_db.DataProvider);
    }
    /// <summary>
    /// Removes every row matching the predicate through the default repository.
    /// </summary>
    public static void Delete(Expression<Func<GDPRCookieConsentInstance, bool>> expression)
    {
        GetRepo().DeleteMany(expression);
    }

    public void Load(IDataReader rdr)
    {
        Load(rdr, true);
    }
    /// <summary>
    /// Reads only the first row of the reader. With no row, the object is marked not loaded and its
    /// fields keep their values. The reader is disposed afterwards only when closeReader is true.
    /// </summary>
    public void Load(IDataReader rdr, bool closeReader)
    {
        if (rdr.Read())
        {
            try
            {
                rdr.Load(this);
                // The flags are set only after the fill succeeds, so a failed fill leaves the
                // object marked as not loaded.
                SetIsNew(false);
                SetIsLoaded( true );
            }
            catch
            {
                // The loaded flag is reset, and the reader disposed when closeReader is true, before
                // rethrowing.
                SetIsLoaded(false);
                if(closeReader)
                    rdr.Dispose();
                throw;
            }
        }
        else
        {
            SetIsLoaded(false);
        }

        if (closeReader)
            rdr.Dispose();
    }
    #endregion
}
}
