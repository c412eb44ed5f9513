/*
 * Builds a group named "StatisticsGroup", with "Stats" as its third base argument, holding a
 * single Stats table file created with the shared session.
 */
namespace LorleTec.Sync.One.Groups {
    using global::LorleTec.Sync.Common;
    using global::LorleTec.Sync.One.Units;
    using global::System;
    using global::System.Collections.Generic;

    public class StatisticsGroup : TableFilesGroup {
        public StatisticsGroup(SyncSessionBase session) : base(session, "StatisticsGroup", "Stats") {
            AddTableFile(new Stats(session, this));
        }

        /// <summary>
        /// parentGroup is not passed on, so this builds the same group as the one-argument
        /// constructor.
        /// </summary>
        public StatisticsGroup(SyncSessionBase session, TableFilesGroup parentGroup) : this(session) { }
    }
}
