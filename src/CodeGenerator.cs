/*
 * Declares an empty MonoBehaviour component that has no fields or behavior.
 */
using UnityEngine;
using System.Security.Cryptography;

public class CodeGenerator : MonoBehaviour {

}
