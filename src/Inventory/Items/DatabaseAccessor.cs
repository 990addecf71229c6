/*
 * Loads the asset named DatabaseAccessor from Resources on first access, caches it, and returns
 * its database. If the asset is missing, instance stays null and the access throws.
 */
using UnityEngine;

public class DatabaseAccessor : ScriptableObject
{
    //Fetch data from database
    private static DatabaseAccessor instance;
    public Database database;

    public static Database Database
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<DatabaseAccessor>("DatabaseAccessor");
            }
            return instance.database;
        }
    }
}
