/*
 * Declares an empty class with only a parameterless constructor.
 */
using SQLite4Unity3d;
using UnityEngine;

public class DB_Classes
{
	public DB_Classes()
	{
		
	}
}
