/*
 * Serializable plain record holding two int fields and one bool field.
 */
using UnityEngine;

using System;

[Serializable]
public class CTestData
{
    public int a;
    public int b;
    public bool c;
}
