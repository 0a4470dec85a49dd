/*
 * Plain data holder pairing a type string with a column and row.
 */
using UnityEngine;

public class CSwitchableObj 
{
	public string		type;
	public int			column;
	public int			row;
}
