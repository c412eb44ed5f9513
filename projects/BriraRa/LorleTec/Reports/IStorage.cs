/*
 * Data source a report walks through: a record cursor with reset, forward and backward moves,
 * field lookup, page state, a variable dictionary, and per-field storages for subreports.
 */
using System.Collections.Generic;

namespace LorleTec.Reports {
    public interface IStorage {

        void Reset(bool firstInitialization);

        bool NextRecord();
        
        bool PrevRecord();

        int RecordCount { get; }

        int CurrentRecordIndex { get; }

        bool HasMoreRecords { get; }

        object RetrieveField(string fieldname, bool convertNullToDefault);

        int PageNumber { get; set; }

        bool IsFirstPage { get; }

        bool IsLastPage { get; set; }

        bool IsOtherPage { get; }

        IDictionary<string, object> Variabiles { get; }

        IStorage GetSubReportStorage(string fieldName);
    }
}
