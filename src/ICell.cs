/*
 * Declares a value contract that can be read and observed, plus a grid cell's position, state,
 * solution and error flag.
 */
using UnityEngine;

public interface IObservable<T>{
	T Get();
	void addObserver(System.Action<T> act);
	void removeObserver(System.Action<T> act);
}

public interface ICell{
	int x { get; set;}
	int y { get; set;}
	Cell.State state{get;set;}
	Cell.State solution{get;set;}
	bool error{get;set;}
}
