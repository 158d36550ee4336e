using UnityEngine;
using System;
using System.Collections.Generic;

public class Perimeter : MonoBehaviour {

   private float firstCellX;
   private float firstCellZ;
   private int maskWidth;
   private int maskHeight;
   private bool[] mask;
   private Mesh perimeterMesh;

   /// <summary>
   /// Initializes this perimeter for cells of the given width and height. Sets the local X/Z position of the front-bottom-left corner,
   /// and defines the thickness of the outline.
   /// </summary>
   public void Initialize(float firstCellX, float firstCellZ, int cellCountX, int cellCountZ, float thickness, Material material) {
      gameObject.SetActive(false);
      // Remember cell position/range, and create masks that are +2 larger, meaning at least 1 cell on each corner and edge to filter.
      this.firstCellX = firstCellX - 1;
      this.firstCellZ = firstCellZ - 1;
      maskWidth = cellCountX + 2;
      maskHeight = cellCountZ + 2;
      // Mask layout is row-major: index = z * maskWidth + x.
      mask = new bool[maskWidth * maskHeight];
      // Create mesh components and assign mesh to be dynamic
      perimeterMesh = gameObject.AddComponent<MeshFilter>().mesh;
      gameObject.AddComponent<MeshRenderer>().material = material;
      // Compute vertex and triangle counts, and prepare data structures
      int xCount = maskWidth + 1;
      int zCount = maskHeight + 1;
      // Triangle capacity assumes at most about one edge per two grid lines in each direction;
      // more edges than that would overflow the triangles array in UpdateMesh.
      int maxHorzEdgeCount = 2 * Mathf.CeilToInt(xCount * 0.25f);
      int maxVertEdgeCount = 2 * Mathf.CeilToInt(zCount * 0.25f);
      // Four vertices per grid corner form a small square of half-size thickness, and edges are
      // drawn as quads between these squares.
      Vector3[] vertices = new Vector3[4 * xCount * zCount];
      int[] triangles = new int[6 * maxHorzEdgeCount * maxVertEdgeCount];
      // Create grid of vertices
      float z = this.firstCellX;
      float x = this.firstCellZ;
      for (int i = 0, v = 0; i < zCount; i++) {
         for (int j = 0; j < xCount; j++) {
            vertices[v  ].Set(z - thickness, 0, x - thickness);
            vertices[v+1].Set(z + thickness, 0, x - thickness);
            vertices[v+2].Set(z - thickness, 0, x + thickness);
            vertices[v+3].Set(z + thickness, 0, x + thickness);
            v += 4;
            z += 1;
         }
         x += 1;
         z = this.firstCellX;
      }
      // Assign vertices and triangles to mesh
      perimeterMesh.vertices = vertices;
      // The triangles array is all zeros, so every triangle collapses onto vertex 0 and nothing is
      // drawn until ConstructFrom runs.
      perimeterMesh.triangles = triangles;
   }

   public void MakeVisible(bool value) {
      // Visibility changes are ignored while a tutorial GUI state is active, which is any value
      // above -1.
      if (value == gameObject.activeSelf || Tutorial.TutorialGuiState > -1) {
         return;
      }
      gameObject.SetActive(value);
   }

   public void ConstructFrom(BuildingFilter[] cells) {
      // Determine masks, copy building positions to inner mask, expand extents so one cell between each occupied cell and perimeter mesh area
      // Do this once horizontally and once vertically (transpose once then)
      int totalSize = maskWidth * maskHeight;
      bool[] maskT = new bool[mask.Length];
      Array.Clear(mask, 0, mask.Length);
      // cells is read as a (maskWidth-2) x (maskHeight-2) row-major grid, and k starts at (1,1)
      // inside the border ring.
      for (int j = 0, k = maskWidth + 1, w = maskWidth - 2, h = maskHeight - 2; j < h; j++) {
         for (int i = 0; i < w; i++) {
            BuildingFilter occupant = cells[j * w + i];
            mask[k] = (occupant != BuildingFilter.NONE);
            k++;
         }
         k = (j + 2) * maskWidth + 1;
      }
      // Expanding rows and then columns through the transpose pads the occupied area by one cell
      // on every side.
      Expand(mask, maskWidth, totalSize);
      Transpose(mask, maskT, maskWidth, maskHeight);
      Expand(maskT, maskHeight, totalSize);
      Transpose(maskT, mask, maskHeight, maskWidth);
      // Clear triangles to all-zero, so no lines are rendered in the next step (remember: before first assignment of mesh data, default is not zero, but undefined!)
      int[] triangles = perimeterMesh.triangles;
      for (int i = 0; i < triangles.Length; ++i) {
         triangles[i] = 0;
      }
      perimeterMesh.triangles = triangles;
      // Now go over masks and construct all edges
      UpdateMesh(mask,  maskWidth, maskHeight, perimeterMesh, 0,                           false);
      // The second pass writes into the upper half of the triangles array so the vertical edges do
      // not overwrite the horizontal ones.
      UpdateMesh(maskT, maskWidth, maskHeight, perimeterMesh, perimeterMesh.triangles.Length / 2, true);
   }

   public bool CanSpawnAt(Vector3 position) {
      position.x -= firstCellX;
      position.z -= firstCellZ;
      // Positions outside the mask rectangle are always allowed. The upper bound uses > rather
      // than >=, so exactly maskWidth or maskHeight indexes one past the row or array.
      if (position.x < 0 || position.z < 0 || position.x > maskWidth || position.z > maskHeight) {
         return true;
      }
      return (!mask[Mathf.FloorToInt(position.z) * maskWidth + Mathf.FloorToInt(position.x)]);
   }

   // Writes the transposed source mask into the destination mask
   private static void Transpose(bool[] source, bool[] destination, int countX, int countZ) {
      for (int j = 0; j < countZ; j++) {
         for (int i = 0; i < countX; i++) {
            destination[i * countZ + j] = source[j * countX + i];
         }
      }
   }

   // Grows each run of true mask entries by one entry on both ends, row by row
   private static void Expand(bool[] mask, int countX, int countTotal) {
      bool tmp, b;
      // lbi tracks the previous index so the cell before a transition is also marked. It is reset
      // to the row end between rows.
      for (int j = 0, i = 0, lbi = 0; j < countTotal; j += countX) {
         tmp = false;
         for (int k = 0; k < countX; ++k) {
            b = mask[i];
            if (b != tmp) {
               mask[i] = true;
               mask[lbi] = true;
            }
            tmp = b;
            lbi = i;
            ++i;
         }
         lbi = j + countX;
      }
   }

   // Updates mesh data to draw perimeter edges. Uses RLE-based reconstruction algorithm.
   private static void UpdateMesh(bool[] mask, int countX, int countZ, Mesh mesh, int triangleOffset, bool transposed) {
      // In the transposed pass, the mask rows run along the original X axis.
      if (transposed) { int swap = countX; countX = countZ; countZ = swap; }
      // Create collections to store edges by column indices and their extends
      Dictionary<int, Edge> edgesInProgress = new Dictionary<int, Edge>(0);
      List<Edge> allEdges = new List<Edge>(0);
      // Run reconstruction algorithm row by row, whereas rows represent the vertical coordinate here
      bool tmp, b, currentlyOpen;
      Edge edge;
      int i;
      for (int j = 0, k = 0; j < countZ; ++j) {
         tmp = false;
         for (i = 0; i < countX; ++i) {
            b = mask[k];
            currentlyOpen = edgesInProgress.ContainsKey(i);
            // A change between neighbouring cells marks a boundary at column i. A boundary
            // continuing from the previous row extends the open edge instead of starting a new
            // one.
            if (b != tmp) {
               if (!currentlyOpen) {
                  edge = new Edge(i, j, j);
                  edgesInProgress[i] = edge;
               } else {
                  edgesInProgress[i].TailRow = j;
               }
            } else {
               if (currentlyOpen) {
                  edge = edgesInProgress[i];
                  edge.TailRow = j;
                  allEdges.Add(edge);
                  edgesInProgress.Remove(i);
               }
            }
            tmp = b;
            ++k;
         }
         // A virtual false cell past the row end closes runs that touch the right border at column
         // countX.
         b = false;
         currentlyOpen = edgesInProgress.ContainsKey(i);
         if (b != tmp) {
            if (!currentlyOpen) {
               edge = new Edge(i, j, j);
               edgesInProgress[i] = edge;
            } else {
               edgesInProgress[i].TailRow = j;
            }
         } else {
            if (currentlyOpen) {
               edge = edgesInProgress[i];
               edge.TailRow = j;
               allEdges.Add(edge);
               edgesInProgress.Remove(i);
            }
         }
         tmp = b;
      }
      // Edges still open after the last row end at row countZ.
      foreach (int column in edgesInProgress.Keys) {
         edge = edgesInProgress[column];
         edge.TailRow = countZ;
         allEdges.Add(edge);
      }
      // Go over collection of rasterized edges, and fill its reconstructed area in mesh with triangles
      int[] tris = mesh.triangles;
      int l = triangleOffset;
      // The vertex grid has one more corner than cells in each direction.
      countX += 1;
      countZ += 1;
      int head, tail;
      // Take into account whether mask arrays are transposed or not, so that vertex index calculation and hence mesh generation is in the appropriate orientation
      if (transposed) {
         foreach (Edge e in allEdges) {
            head = (e.HeadRow + e.Column * countZ) * 4;
            tail = (e.TailRow + e.Column * countZ) * 4;
            tris[l  ] = head;
            tris[l+1] = head+2;
            tris[l+2] = tail+3;
            tris[l+3] = head;
            tris[l+4] = tail+3;
            tris[l+5] = tail+1;
            l += 6;
         }
      } else {
         foreach (Edge e in allEdges) {
            head = (e.HeadRow * countX + e.Column) * 4;
            tail = (e.TailRow * countX + e.Column) * 4;
            tris[l  ] = head;
            tris[l+1] = tail+2;
            tris[l+2] = head+1;
            tris[l+3] = head+1;
            tris[l+4] = tail+2;
            tris[l+5] = tail+3;
            l += 6;
         }
      }
      mesh.triangles = tris;
      edgesInProgress.Clear();
      allEdges.Clear();
   }

   // Represents a perimeter edge by column and row extents
   private class Edge {
      public int Column;
      public int HeadRow;
      public int TailRow;
      public Edge(int column, int headRow, int tailRow) {
         Column = column;
         HeadRow = headRow;
         TailRow = tailRow;
      }
   }
}
