/*
 * Marks its GameObject DontDestroyOnLoad in both Awake and Start, so the machine name, load type,
 * high-roller flag and rarity survive scene loads.
 */
using System;
using UnityEngine;

public class LoadTarget : MonoBehaviour
{
  public string MachineName;

  public string LoadType;

  public bool IsHighRoller;

  public int Rarity;

  private void Awake()
  {
    UnityEngine.Object.DontDestroyOnLoad(gameObject);
  }

  private void Start()
  {
    UnityEngine.Object.DontDestroyOnLoad(gameObject);
  }
}
