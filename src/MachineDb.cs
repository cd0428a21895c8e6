/*
 * Lists the databases on the connected MongoDB server and returns the names that contain "SB", one
 * per known machine.
 */
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SmartReports
{
    class MachineDb
    {
        private IMongoClient _client;

        
        public MachineDb(IMongoClient connection)
        {
            _client = connection;
        }

        public List<string> KnownMachines()
        {
            List<MongoDB.Bson.BsonDocument> dbs = _client.ListDatabases().ToList();
            List<string> machines = new List<string>();
            foreach (var db in dbs)
            {
                // The first element of each listed database document is read as that database's
                // name.
                var dbName = db.Elements.First().Value.ToString();
                if (dbName.Contains("SB"))
                {
                    machines.Add(dbName);
                }

            }
            return machines;
        }

        
    }
}
