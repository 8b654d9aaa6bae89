/*
 * Streams ground chunks along z ahead of the camera. UpdateChunks spawns chunks every
 * chunkDistance until the next spawn point lies beyond viewDistance past the camera, and it
 * destroys chunks whose whole length is behind the camera. Reset removes all chunks and restarts
 * from z 0.
 */
using System.Collections;
using UnityEngine;

public class TB_ChunkMaker : MonoBehaviour
{
    public Camera mainCamera;
    public GameObject chunkPrefab;

    public float viewDistance;
    public float chunkDistance = 300.0f;
    private ArrayList chunks;
    private float lastChunk;

    void Awake()
    {
        // This is resolved before the first UpdateChunks call so that the first fill already uses
        // the fallback distance.
        if (viewDistance == 0.0f)
            viewDistance = mainCamera.farClipPlane;

        chunks = new ArrayList();
        UpdateChunks();
    }

    void Update()
    {
        UpdateChunks();
    }

    void UpdateChunks()
    {
        // With the camera at z 0, viewDistance 1000 and chunkDistance 300, chunks spawn at 0, 300,
        // 600 and 900, and the loop stops when lastChunk reaches 1200.
        while ((lastChunk - viewDistance - mainCamera.transform.position.z) <= 0.0f)
        {
            GameObject chunkGO = (GameObject)Instantiate(chunkPrefab, new Vector3(0.0f, 0.0f, lastChunk), Quaternion.identity);

            chunks.Add(chunkGO);
            lastChunk += chunkDistance;
        }

        foreach (GameObject chunk in chunks)
        {
            // Destroyed chunks stay in the list and then compare equal to null, which is why this
            // check is needed.
            if (chunk != null && (chunk.transform.position.z + chunkDistance) < mainCamera.transform.position.z)
            {
                Destroy(chunk);
            }
        }
    }

    public void Reset()
    {
        foreach (GameObject chunk in chunks)
        {
            if (chunk != null)
            {
                Destroy(chunk);
            }
        }

        chunks.Clear();
        lastChunk = 0;
        Update();
    }
}
