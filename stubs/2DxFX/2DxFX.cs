// Stand-ins for the 2DxFX sprite effects that src switches on and off: plain components (nothing is
// drawn here).
using UnityEngine;

public class _2dxFX_GrayScale : MonoBehaviour { }
public class _2dxFX_Sepia : MonoBehaviour { }
public class _2dxFX_Blur : MonoBehaviour { }
public class _2dxFX_Noise : MonoBehaviour { }
public class _2dxFX_CircleFade : MonoBehaviour { }
