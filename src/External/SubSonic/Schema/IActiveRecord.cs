using System.Data.Common;
using System.Collections.Generic;
using GalmeZa.External.SubSonic.DataProviders;

namespace GalmeZa.External.SubSonic.Schema
{
    /// <summary>
    /// Standard methods contained in Actice Record Base classes
    /// </summary>
    public interface IActiveRecord
    {
        /// <summary>
        /// Deletes this instance.
        /// </summary>
        void Delete();

        /// <summary>
        /// Gets the dirty columns.
        /// </summary>
        /// <returns></returns>
        List<IColumn> GetDirtyColumns();

        /// <summary>
        /// Determines whether this instance is dirty.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is dirty; otherwise, <c>false</c>.
        /// </returns>
        bool IsDirty();

        /// <summary>
        /// Determines whether this instance is new.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is new; otherwise, <c>false</c>.
        /// </returns>
        bool IsNew();

        /// <summary>
        /// Determines whether this instance is loaded.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is loaded; otherwise, <c>false</c>.
        /// </returns>
        bool IsLoaded();

        /// <summary>
        /// Keys the name.
        /// </summary>
        /// <returns></returns>
        string KeyName();

        /// <summary>
        /// Keys the value.
        /// </summary>
        /// <returns></returns>
        object KeyValue();

        /// <summary>
        /// Descriptors the column.
        /// </summary>
        /// <returns></returns>
        string DescriptorColumn();

        /// <summary>
        /// Descriptors the value.
        /// </summary>
        /// <returns></returns>
        string DescriptorValue();

        /// <summary>
        /// Loads the specified RDR.
        /// </summary>
        /// <param name="rdr">The RDR.</param>
        void Load(System.Data.IDataReader rdr);
        /// <summary>
        /// Loads the specified RDR.
        /// </summary>
        /// <param name="rdr">The RDR.</param>
        /// <param name="closeReader">if set to <c>true</c> [close reader].</param>
        void Load(System.Data.IDataReader rdr, bool closeReader);

        /// <summary>
        /// Saves this instance.
        /// </summary>
        void Save();

        /// <summary>
        /// Saves the specified provider.
        /// </summary>
        /// <param name="provider">The provider.</param>
        void Save(IDataProvider provider);

        /// <summary>
        /// Adds this instance.
        /// </summary>
        void Add();

        /// <summary>
        /// Adds the specified provider.
        /// </summary>
        /// <param name="provider">The provider.</param>
        void Add(IDataProvider provider);


        /// <summary>
        /// Updates this instance.
        /// </summary>
        void Update();

        /// <summary>
        /// Updates the specified provider.
        /// </summary>
        /// <param name="provider">The provider.</param>
        void Update(IDataProvider provider);

        /// <summary>
        /// Gets the update command.
        /// </summary>
        /// <returns></returns>
        DbCommand GetUpdateCommand();

        /// <summary>
        /// Gets the insert command.
        /// </summary>
        /// <returns></returns>
        DbCommand GetInsertCommand();

        /// <summary>
        /// Gets the delete command.
        /// </summary>
        /// <returns></returns>
        DbCommand GetDeleteCommand();

        /// <summary>
        /// Sets the value of the key in the record
        /// </summary>
        /// <param name="value">The value.</param>
        void SetKeyValue(object value);

        /// <summary>
        /// Sets the is loaded flag.
        /// </summary>
        /// <param name="isLoaded">if set to <c>true</c> [is loaded].</param>
        void SetIsLoaded(bool isLoaded);

        /// <summary>
        /// Sets the is new flag.
        /// </summary>
        /// <param name="isLoaded">if set to <c>true</c> [is new].</param>
        void SetIsNew(bool isLoaded);
    }

}
