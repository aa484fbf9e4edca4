/*
 * Parses rental sessions from two response shapes: a search result whose "session_list" fills
 * RentalLst, and a single lookup whose "rental_session" fills RentalObj. Each session is decoded
 * by Rental.ParseObject, which also builds the nested UserMonster. The two entry points are
 * independent, so each touches only its own property.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AppData
{
    public class SessionRental
    {
        public SessionRental()
        {

        }

        public List<Rental> RentalLst { get; set; }
        public Rental RentalObj { get; set; }

        public void ParseObjectFromSearch(Dictionary<string, object> data)
        {
            if (data != null)
            {
                var sessionLst = data.GetListDict("session_list");

                // A missing or empty list leaves RentalLst untouched: null on a fresh object, or
                // the previous search result on a reused one.
                if (sessionLst != null && sessionLst.Count > 0)
                {
                    RentalLst = new List<Rental>();

                    foreach (var item in sessionLst)
                    {
                        // Every item must be a dictionary, since the cast throws otherwise.
                        var result = (Dictionary<string, object>)item;

                        Rental rentalEntity = new Rental();
                        rentalEntity.ParseObject(result);

                        RentalLst.Add(rentalEntity);
                    }
                }
            }
        }

        public void ParseObjectFromGet(Dictionary<string, object> data)
        {
            if (data != null)
            {
                var rentalData = data.GetDict("rental_session");

                // A Rental is assigned even when "rental_session" is absent; ParseObject then sets
                // nothing and its properties keep their defaults.
                Rental rentalEntity = new Rental();
                rentalEntity.ParseObject(rentalData);

                RentalObj = rentalEntity;
            }
        }

        public class Rental
        {
            public Rental()
            {
            }

            public string Id { get; set; }

            public string UserLeaseId { get; set; }

            public string UserRentalId { get; set; }

            public long CreatedDate { get; set; }

            public UserMonster MonsterObj { get; set; }

            public RentalSessionStatus SessionStatus { get; set; }

            public string UuidSession { get; set; }

            public long RentalDate { get; set; }

            public long SessionTime { get; set; }

            public string GetId()
            {
                return Id;
            }

            public void ParseObject(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    Id = data.GetString("id");
                    UserLeaseId = data.GetString("user_lease_id");
                    UserRentalId = data.GetString("user_rental_id");
                    CreatedDate = data.GetLong("created_date");

                    var monsterData = data.GetDict("monster_obj");

                    // MonsterObj is always created and is left to UserMonster.ParseObject to fill
                    // from "monster_obj", which may be missing.
                    MonsterObj = new UserMonster();
                    MonsterObj.ParseObject(monsterData);

                    // The status is read from the "status_type" key and mapped through
                    // ParseEnumDefault.
                    SessionStatus = JsonParser.ParseEnumDefault<RentalSessionStatus>(data.GetString("status_type"));

                    UuidSession = data.GetString("uuid_session");

                    RentalDate = data.GetLong("rental_date");

                    SessionTime = data.GetLong("session_time");

               }
            }
        }
    }
}
