/*
 * Starts the coroutine made by func on this component, then destroys the component one second
 * after timeToResolve. Any coroutine still running by then stops with it.
 */
using RoR2;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using System;

namespace M4A1Mod.Survivors.M4A1.Components {
    internal class M4A1StaggerFunction : MonoBehaviour {
        public void DelayFunction(Func<IEnumerator> func, float timeToResolve) {
            StartCoroutine(func());
            UnityEngine.Object.Destroy(this, timeToResolve + 1);
        }
    }
}
