/*
 * Helpers for working with element types of lists. They can log each element's runtime type, copy
 * a list into a list of a base type, collect the distinct runtime types, and reduce a type list to
 * its most-derived members.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public static class ToolsType {

	public static void PrintTypes<T>(IEnumerable<T> list){
		int i=0;
		foreach(T el in list){
			Debug.LogWarning("Element"+i+" GetType()= "+el.GetType());
			i++;
		}
	}

	/// <summary>
	/// only for upcasting
	/// </summary>
	public static List<destT> RetypeListElements<sourceT, destT>(List<sourceT> SourceList)
		where sourceT :  destT
	{
		List<destT> list = new List<destT>();
			foreach(sourceT sourceElem in SourceList){
				list.Add(sourceElem);
			}
		return list;
	}

	/// <summary>
	/// Duplicate types collapse through the `HashSet`, so the result order follows set enumeration
	/// rather than list order. A null element throws at `GetType`.
	/// </summary>
	public static List<System.Type> GetAllTypes<T>(List<T> AllObjects)
		where T : class
	{
		HashSet<System.Type> set = new HashSet<System.Type>();
		foreach(T obj in AllObjects){
			set.Add(obj.GetType());
		}
		List<System.Type> AllTypes = new List<System.Type>();
		foreach(System.Type type in set){
			AllTypes.Add(type);
		}
		return AllTypes;
	}

	/// <summary>
	/// A type is dropped if any other entry derives from it or implements it. Example: with A, B
	/// deriving from A, and C deriving from B, A is dropped because of B, B because of C, and [C]
	/// is returned. Equal duplicate entries are skipped by the equality check, so both are kept. An
	/// empty list gives an empty result.
	/// </summary>
	public static List<System.Type> GetConcreteTypes(List<System.Type> types)
	{
		List<System.Type> ret = new List<System.Type>();	
		foreach (System.Type T1 in types) {
			bool skip = false;
			foreach (var T2 in types) {
				if (T2 == T1) {
					//dont compare with itself
					continue;
				}
				if (T1.IsAssignableFrom(T2)) {
					//skip T1 because it is base for T2
					skip = true;
					break;
				}
			}
			
			if (skip) {
				continue;
			}
			ret.Add (T1);
		}
		return ret;
	}
}
