using System;
using System.Collections.Generic;
using Miniscript;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Events;

/// <summary>
/// Tile display provides a retro-style background driven by a tileset texture.
/// It is represented by a grid of cells, each displaying some tile from the tileset, or nothing.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class TileDisplay : DisplayBase {
	public Vector2 cellSize = new Vector2(64, 64);		// size of each cell, in pixels
	public Vector2 overlap = Vector2.zero;				// size that cells overlap (if any)
	public Texture2D tileset;							// tileset texture
	public Vector2 tilesetTileSize = new Vector2(64, 64);		// size of each tile within the tileset image
	public float oddRowOffset;
	public float oddColOffset;
	public int cols = 12, rows = 7;						// initial extent of tile grid (cols/rows)

	public UnityEvent onScrolled;

	private MeshRenderer renderer;
	private MeshFilter meshFilter;
	private int[,] cells;				// cells[col, row]
	private Color[,] colors;			// colors[col, row]
	private Vector2[] uvs;
	private Color[] vertexColors;
	private int tilesetCols;			// computed on Init
	private int sortingLayerID;
	private bool updatedUVs, updatedColors;	// used to defer mesh updates

	private bool hasColor {
		get { return vertexColors != null; }
	}

	void Awake() {
		// Later calls keep the existing grids so cells set before a repeated Awake are not lost.
		if (renderer != null) return;	// Awake can be called multiple times (prefab clone)
		renderer = GetComponent<MeshRenderer>();
		meshFilter = GetComponent<MeshFilter>();
		cells = new int[cols, rows];
		colors = new Color[cols, rows];
		for (int r = 0; r < rows; r++) {
			for (int c = 0; c < cols; c++) {
				cells[c, r] = -1;
				colors[c, r] = Color.white;
			}
		}
	}
	
	protected void OnEnable() {
		// important to update right away, before other systems call functions (like SetColor)
		Update();
	}

	/// <summary>
	/// UV and color changes only mark the mesh dirty; the arrays are pushed to the mesh at most
	/// once per frame here.
	/// </summary>
	void Update() {
		// Use deferred Update to update our mesh.  Reason: Unity, seriously now?  On the autotile
		// demo, the frame rate drops from 60fps to 20fps doing 12x7 = 84 UV updates per frame;
		// but updating the mesh just once in-frame keeps the frame rate up.
		if (updatedUVs) {
			meshFilter.mesh.uv = uvs;
			updatedUVs = false;
		}
		if (updatedColors) {
			meshFilter.mesh.colors = vertexColors;
			updatedColors = false;
		}
	}
	
	/// <summary>
	/// Called after constructor is run, and can also be called by DisplayManager when the graphic
	/// needs to be reset/redrawn.  Must not rely on state from a prior redraw, but should reset
	/// to a brand new object.
	/// </summary>
	public override void Init() {
		if (renderer == null) Awake();
		sortingLayerID = SortingLayer.NameToID("Display " + layerNum);
		renderer.sortingLayerID = sortingLayerID;
		if (tileset == null) {
			tilesetCols = 0;
		} else {
			tilesetCols = Mathf.FloorToInt(tileset.width / tilesetTileSize.x);
		}
		RebuildMesh();
	}

	/// <summary>
	/// Cells inside both the old and new extents keep their tile and color; new cells start empty
	/// and white.
	/// </summary>
	public void ChangeExtent(int newCols, int newRows) {
		var newCells = new int[newCols, newRows];
		var newColors = new Color[newCols, newRows];
		for (int r = 0; r < newRows; r++) {
			for (int c = 0; c < newCols; c++) {
				if (c < cols && r < rows) {
					newCells[c, r] = cells[c, r];
					newColors[c, r] = colors[c, r];
				} else {
					newCells[c, r] = -1;
					newColors[c, r] = Color.white;
				}
			}
		}
		cells = newCells;
		colors = newColors;
		rows = newRows;
		cols = newCols;
		RebuildMesh();
	}

	/// <summary>
	/// Clear this display to the given tile index (use -1 for empty)
	/// </summary>
	public void Clear(int toIndex=-1) {
		// Resets every cell's tint to white as well.
		vertexColors = null;
		for (int r = 0; r < rows; r++) {
			for (int c = 0; c < cols; c++) {
				Set(c, r, toIndex);
				SetColor(c, r, Color.white);
			}
		}
	}

	/// <summary>
	/// Sets the tile at the given location in this display to the given
	/// index in the tileset.  Note that setting -1 to a cell results in
	/// an empty cell (not showing any of the tiles).
	/// </summary>
	public void Set(int col, int row, int index) {
		if (row < 0 || row >= rows || col < 0 || col >= cols) return;
		cells[col, row] = index;
		UpdateUVs(col, row, index);
	}

	/// <summary>
	/// Get the tile at the given location in this display.  This will
	/// return the index that was passed to Set, or -1 if empty.
	/// </summary>
	public int Get(int col, int row) {
		if (row < 0 || row >= rows || col < 0 || col >= cols) return -1;
		return cells[col, row];
	}
	
	/// <summary>
	/// Set the color for the given cell.  This affects the whole cell at once,
	/// not just the tile.  In other words, this acts as a tint over the tile.
	/// </summary>
	public void SetColor(int col, int row, Color color) {
		if (row < 0 || row >= rows || col < 0 || col >= cols) return;
		colors[col, row] = color;
		// allocate the color array the first time this is called
		if (vertexColors == null) {
			int n = rows * cols * 4;
			vertexColors = new Color[n];
			for (int i=0; i<n; i++) {
				vertexColors[i] = Color.white;
			}
		}
		UpdateVertexColors(col, row, color);
	}
	
	public Color GetColor(int col, int row) {
		// Before any tint array exists, colors is not consulted and white is reported.
		if (vertexColors == null || row < 0 || row >= rows || col < 0 || col >= cols) return Color.white;
		return colors[col, row];
	}

	public override ValMap GetClass() {
		return MiniMicroAPI.TileDisplayClass();
	}

	public override void SetLayer(int newLayerNum) {
		base.SetLayer(newLayerNum);
		sortingLayerID = SortingLayer.NameToID("Display " + layerNum);
		renderer.sortingLayerID = sortingLayerID;
	}

	protected override void FillOutMap() {
		base.FillOutMap();
		// Returning false lets the map store the value; returning true keeps it out of the map
		// (an invalid value, or a mode switch).
		map.assignOverride = (key, value) => {
			if (value == null) value = ValNumber.zero;

			switch (key.ToString()) {
			case "extent":
				Vector2 ext;
				// Non-positive or unparsable extents are ignored; 3.6 rounds to 4 cells.
				if (!GetVector2(value, out ext) || ext.x <= 0 || ext.y <= 0) return true;
				int newRows = Mathf.RoundToInt(ext.y);
				int newCols = Mathf.RoundToInt(ext.x);
				if (newRows != rows || newCols != cols) {
					ChangeExtent(newCols, newRows);
				}
				return false;
			case "tileSet":
				ValWrapper tilesetHandleWrapper = null;
				ValMap handleMap = value as ValMap;
				if (handleMap != null) tilesetHandleWrapper = handleMap["_handle"] as ValWrapper;
				ImageHandle newTilesetHandle = null;
				if (tilesetHandleWrapper != null) newTilesetHandle = tilesetHandleWrapper.content as ImageHandle;
				if (newTilesetHandle == null) return true;
				renderer.material.mainTexture = tileset = newTilesetHandle.texture2D;
				tilesetCols = tileset == null ? 0 : Mathf.FloorToInt(tileset.width / tilesetTileSize.x);
				for (int r = 0; r < rows; r++) {
					for (int c = 0; c < cols; c++) {
						UpdateUVs(c, r, cells[c, r]);
					}
				}
				return false;
			case "tileSetTileSize":
				Vector2 vec2;
				if (!GetVector2(value, out vec2) || vec2.x <= 0 || vec2.y <= 0) return true;
				// UVs need regenerating when the tile size changes, since each tile's UV rect
				// (and how indices map to rows and columns) follows from it.
				Vector2 oldSize = tilesetTileSize;
				tilesetTileSize = vec2;
				tilesetCols = tileset == null ? 0 : Mathf.FloorToInt(tileset.width / tilesetTileSize.x);
				if (tilesetTileSize != oldSize) {
					// Regenerate existing uvs
					for (int r = 0; r < rows; r++) {
						for (int c = 0; c < cols; c++) {
							UpdateUVs(c, r, cells[c, r]);
						}
					}
				}
				return false;
			case "cellSize":
				if (!GetVector2(value, out vec2) || vec2.x <= 0 || vec2.y <= 0) return true;
				cellSize = vec2;
				RebuildMesh();
				return false;
			case "oddRowOffset":
				oddRowOffset = value.FloatValue();
				RebuildMesh();
				return false;
			case "oddColOffset":
				oddColOffset = value.FloatValue();
				RebuildMesh();
				return false;
			case "overlap":
				if (!GetVector2(value, out vec2)) return true;
				overlap = vec2;
				RebuildMesh();
				return false;
			case "scrollX":
				Vector3 pos = transform.localPosition;
				// Script units are pixels and world units are 1/100 of them, so scrollX 100 moves
				// the layer 1 unit left.
				pos.x = -0.01f * value.FloatValue(); // NOTE: negative because we're scrolling the background
				transform.localPosition = pos;
				return false;
			case "scrollY":
				pos = transform.localPosition;
				pos.y = -0.01f * value.FloatValue(); // NOTE: negative because we're scrolling the background
				transform.localPosition = pos;
				return false;
			case "mode":
				DisplayManager.Mode mode = (DisplayManager.Mode)value.IntValue();
				DisplayManager.instance.SetDisplayMode(layerNum, mode);
				return true;
			default:
				break;	// make other settings behave as normal
			}
			return false;
		};

		// We need to get the intrinsic values of several of these out of the map.
		foreach (var key in new string[]{"extent", "tileSet", "tileSetTileSize", "cellSize", "oddRowOffset", "oddColOffset", "overlap", "scrollX", "scrollY"}) {
			ValString keyStr = new ValString(key);
			ValMap valueMap;
			Value value = map.Lookup(keyStr, out valueMap);
			// Only keys found directly on this map are applied, not those inherited from the class
			// map.
			if (valueMap == map) {
				map.assignOverride(keyStr, value);
				map.map.Remove(keyStr);
			}			
		}
	}
	
	public override DisplayManager.Mode GetMode() {
		return DisplayManager.Mode.Tile;
	}
	
	bool GetVector2(Value val, out Vector2 v) {
		v = Vector2.zero;
		if (val is ValList) {
			ValList list = val as ValList;
			if (list.values.Count < 2) return false;
			v.x = list.values[0].FloatValue();
			v.y = list.values[1].FloatValue();
			return true;
		} else if (val is ValMap) {
			ValMap map = val as ValMap;
			if (map.ContainsKey("x")) {
				v.x = map["x"].FloatValue();
			} else {
				return false;
			}
			if (map.ContainsKey("y")) {
				v.y = map["y"].FloatValue();
			} else {
				return false;
			}
			return true;
		} else {
			// A single number such as 32 becomes (32, 32).
			v.x = v.y = val.FloatValue();	// single number means same value for both x and y
			return true;
		}
	}

	Value GetValue(Vector2 v) {
		// Equal components collapse to one number, the inverse of GetVector2's single-number form.
		if (v.x == v.y) return new ValNumber(v.x);
		ValList result = new ValList();
		result.values.Add(new ValNumber(v.x));
		result.values.Add(new ValNumber(v.y));
		return result;
	}
	
	/// <summary>
	/// Replaces uvs and vertexColors with fresh arrays sized rows*cols*4, so any vertex index
	/// computed against the old extent is invalid afterwards.
	/// </summary>
	void RebuildMesh() {
		int numQuads = rows * cols;
		int numVerts = numQuads * 4;
		int numIndices = numQuads * 6;
		Vector3[] vertices = new Vector3[numVerts];
		uvs = new Vector2[numVerts];
		// This allocates colors on every rebuild, so hasColor is true after any rebuild until
		// Clear sets it back to null.
		vertexColors = new Color[numVerts];
		int[] triangles = new int[numIndices];
		
		int vi = 0;
		int ti = 0;
		var scaleX = cellSize.x;
		var scaleY = cellSize.y;
		// Overlap shrinks the spacing, not the quad: with 64-pixel cells and an overlap of 16,
		// cells start 48 apart and each quad still spans 64.
		var step = new Vector2(cellSize.x - overlap.x, cellSize.y - overlap.y);
		// Rows are emitted bottom-up, so cell (c, r) starts at vertex ((rows - r - 1) * cols + c)
		// * 4; UpdateUVs and UpdateVertexColors rely on this same ordering.
		for (int r = rows-1; r >= 0; r--) {   // 0,0 at upper-left for a tile map, so we go reverse in the Y direction
			for (int c = 0; c < cols; c++) {
				var offsetY = r * step.y;
				// Half a step for odd columns: an oddColOffset of 0.5 with a step of 48 lifts
				// those columns by 24.
				if (c % 2 != 0) offsetY += step.y * oddColOffset;	// shift every other column
				var offsetX = c * step.x;
				if (r % 2 != 0) offsetX += step.x * oddRowOffset;	// shift every other row
				triangles[ti++] = vi;
				triangles[ti++] = vi+1;
				triangles[ti++] = vi+2;
				triangles[ti++] = vi;
				triangles[ti++] = vi+2;
				triangles[ti++] = vi+3;
				vertices[vi++] = new Vector3(offsetX + scaleX, offsetY + scaleY, 0);
				vertices[vi++] = new Vector3(offsetX + scaleX, offsetY, 0);
				vertices[vi++] = new Vector3(offsetX, offsetY, 0);
				vertices[vi++] = new Vector3(offsetX, offsetY + scaleY, 0);
				UpdateUVs(c, r, cells[c, r]);
				if (vertexColors != null) UpdateVertexColors(c, r, colors[c, r]);
			}
		}
		
		var newMesh = meshFilter.mesh;
		if (newMesh == null) newMesh = new Mesh();
		// UInt16 indices can only address 65536 vertices, so large grids (over 16384 cells) need
		// 32-bit indices.
		newMesh.indexFormat = vertices.Length > 65535 ? IndexFormat.UInt32 : IndexFormat.UInt16;
		// Triangles are cleared first because assigning a smaller vertex array while old triangles
		// still point past its end is rejected by Unity.
		newMesh.triangles = null;
		newMesh.vertices = vertices;
		newMesh.triangles = triangles;
		newMesh.uv = uvs;
		newMesh.colors = vertexColors;
		
		meshFilter.mesh = newMesh;
	}
	
	void UpdateUVs(int col, int row, int tileIndex) {
		if (tileset == null) return;
		
		float u, v, w, h;
		if (tileIndex < 0) {
			// All four UVs of an empty cell become (-2,-2) or (-1,-1), outside the texture, which
			// is how the cell shows nothing.
			w = h = u = v = -1;	// convention for an empty cell
		} else {
			// figure out the offset in the tileset for this tile index
			int tileR = tileIndex / tilesetCols;
			int tileC = tileIndex % tilesetCols;
			
			// get the u,v coordinate of this tile
			w = tilesetTileSize.x / tileset.width;
			h = tilesetTileSize.y / tileset.height;
			u = w * tileC;
			// UV v grows upward in Unity, so tile row 0 sits at the top: with h = 0.25, row 0
			// gives v = 0.75.
			v = 1 - h * tileR - h;  // NOTE: we're using (0,0) as the upper-left here; hence the -h on the end
		}
		
		// get the starting index of the vertices for this cell
		int vi = ((rows - row-1) * cols + col) * 4;
		uvs[vi++] = new Vector2(u+w, v+h);
		uvs[vi++] = new Vector2(u+w, v);
		uvs[vi++] = new Vector2(u, v);
		uvs[vi] = new Vector2(u, v+h);
		
		updatedUVs = true;
	}

	void UpdateVertexColors(int col, int row, Color c) {
		int i = ((rows - row-1) * cols + col) * 4;
		// The four vertices of one cell are consecutive, so one index walk tints the whole quad.
		vertexColors[i++] = vertexColors[i++] = vertexColors[i++] = vertexColors[i] = c;
		updatedColors = true;
	}

}
