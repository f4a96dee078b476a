/*
 * Pairs a bucket name with a PachinkoBucket reference and has no behaviour of its own.
 */
using System;
using Engine;
using UnityEngine;

public class PachinkoBucketArea : MonoBehaviour {
    public String BucketName;
    public PachinkoBucket Bucket;

    private void Start() {

    }

    private void Update() {

    }

}
