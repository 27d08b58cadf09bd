/*
 * A virtualized grid for a vertical ScrollRect. Only ShowRows×ShowCols cell objects exist, cloned
 * from _tempObj and reused as the view scrolls. The property setters call Resize, which sizes the
 * template and sets the content height to fit TotalCount. Refresh builds or trims the pool, lays
 * it out from index 0, scrolls to the top and hooks OnValueChange, which recycles whole rows
 * between the ends of a linked list kept in index order. OnRefreshObj fills a cell for a given
 * data index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollLoopFitter : MonoBehaviour {

    [SerializeField]
	private int _totalCount;
    [SerializeField]
	private int _showRows;
    [SerializeField]
	private int _showCols;

    [SerializeField]
	private Vector2 _cellSize;
    [SerializeField]
	private GameObject _tempObj;

	[NonSerialized]
	private ScrollRect _scroll;
	private float _viewHeight;

	public Action<int, GameObject> OnRefreshObj;

	private LinkedList<ElemData> _elems = new LinkedList<ElemData>();

	/// <summary>
	/// The first access also caches the view height from the ScrollRect's RectTransform sizeDelta,
	/// which OnValueChange relies on; it is not read again if the view is later resized.
	/// </summary>
	public ScrollRect ScrollRect {
		get{
		
			if(_scroll == null){

				_scroll = GetComponent<ScrollRect>();
				_viewHeight = _scroll.GetComponent<RectTransform>().sizeDelta.y;

			}
			return _scroll;
		}
	}

	public int TotalCount {
		get{
			return _totalCount;
		}
		set{
			if(_totalCount != value){
				_totalCount = value;
				Resize();
			}
		}
	}
	public int ShowRows {
		get{
			return _showRows;
		}
		set{
			if(_showRows != value){
				_showRows = value;
				Resize();
			}
		}
	}

	public int ShowCols {
		get{
			return _showCols;
		}
		set{
			if(_showCols != value){
				_showCols = value;
				Resize();
			}
		}
	}

	public GameObject TempObj {
		get{
			return _tempObj;
		}
		set{
			if(_tempObj != value){
				_tempObj = value;
				Resize();
			}
		}
	}

	public Vector2 CellSize {
		get{
			return _cellSize;
		}
		set{
			if(_cellSize != value){
				_cellSize = value;
				Resize();
			}
		}
	}

	private void Resize(){

		if(!_tempObj)
			return;
		RectTransform rectTransform = _tempObj.GetComponent<RectTransform>();
		rectTransform.sizeDelta = CellSize;

		Vector2 vec = ScrollRect.content.sizeDelta;
		// Rows round up: 10 items in 3 columns give 3 + 1 = 4 rows of CellSize.y. A ShowCols of 0
		// throws a divide-by-zero exception.
		bool mod = TotalCount % ShowCols > 0;
		ScrollRect.content.sizeDelta = new Vector2(vec.x, (TotalCount / ShowCols + (mod ? 1 : 0)) * CellSize.y);

	}

	public void Refresh(){

		int count = ShowRows * ShowCols;
		for(int i = 0; i < count; i ++){
			if(i >= _elems.Count){
				GameObject temp = GameObject.Instantiate(_tempObj);
				temp.transform.SetParent(_tempObj.transform.parent);
				temp.transform.localScale = _tempObj.transform.localScale;
				_elems.AddLast(new ElemData(temp));
			}
		}

		LinkedListNode<ElemData> node = _elems.First;
		int idx = 0;
		while(node != null){
			node.Value.Idx = idx;
			GameObject elemObj = node.Value.Obj;
			// Cells are laid out in rows going downward: with 3 columns, index 4 lands at x =
			// CellSize.x, y = -CellSize.y.
			elemObj.transform.localPosition = new Vector3(idx % ShowCols * CellSize.x, -idx / ShowCols * CellSize.y, 0);
			if(OnRefreshObj != null && idx >= 0 && idx < TotalCount){
				OnRefreshObj(idx, elemObj);
			}
			elemObj.SetActive(idx < TotalCount);

			node = node.Next;
			idx ++;
			// Stops once ShowRows*ShowCols cells have been laid out, so the loop below only runs on
			// leftover nodes.
			if(idx >= count){
				break;
			}

		}

		while(node != null){
			LinkedListNode<ElemData> tempNode = node.Next;
			Destroy(node.Value.Obj);
			_elems.Remove(node);
			node = tempNode;
		}

		// Jumping to the top matches the layout just built from index 0.
		ScrollRect.verticalNormalizedPosition = 1;

		// Listeners are cleared first so that repeated Refresh calls do not stack handlers.
		ScrollRect.onValueChanged.RemoveAllListeners();
		ScrollRect.onValueChanged.AddListener(OnValueChange);

	}

	/// <summary>
	/// Refills each cell at its current index without moving it, for when the data changes but the
	/// count and scroll position do not; cells outside the range are hidden.
	/// </summary>
	public void RefreshData(){
		LinkedListNode<ElemData> node = _elems.First;
		while(node != null){
			if(OnRefreshObj != null && node.Value.Idx >= 0 && node.Value.Idx < TotalCount){
				OnRefreshObj(node.Value.Idx, node.Value.Obj);
			}else{
				node.Value.Obj.SetActive(false);
			}
			node = node.Next;
		}
	}

	private class ElemData {
		private int _idx;
		private GameObject _obj;

		public ElemData(GameObject obj){
			_obj = obj;
		}

		public int Idx {
			get{
				return _idx;
			}
			set{
				_idx = value;
			}
		}

		public GameObject Obj {
			get{
				return _obj;
			}
		}

	}

	/// <summary>
	/// The bounds are content-local y values of the visible window: the top is 0 at v.y = 1 and
	/// minus the scrollable distance at v.y = 0. The loop moves one full row at a time from the end
	/// that sits farther outside the window to the other end. It stops when the overshoots on the
	/// two sides differ by no more than two rows.
	/// </summary>
	private void OnValueChange(Vector2 v){
		float topBound = Math.Min(0.0f, -(1.0f - v.y) * (ScrollRect.content.sizeDelta.y - _viewHeight));
		float bottomBound = Math.Max(-TotalCount * CellSize.y, topBound - _viewHeight);

		while(true){

			float topDelta = _elems.First.Value.Obj.transform.localPosition.y - topBound;
			float bottomDelta = bottomBound - _elems.Last.Value.Obj.transform.localPosition.y;

			if(topDelta > 0 && topDelta - bottomDelta > CellSize.y * 2){
				for(int i = 0; i < ShowCols; i ++){
					LinkedListNode<ElemData> node = _elems.First;
					_elems.RemoveFirst();
					// Indexes continue from the current last cell; a cell past TotalCount is
					// hidden but keeps its slot so the row stays whole.
					node.Value.Idx = _elems.Last.Value.Idx + 1;
					node.Value.Obj.transform.localPosition = new Vector3(node.Value.Idx % ShowCols * CellSize.x, -node.Value.Idx / ShowCols * CellSize.y, 0);
					node.Value.Obj.name = node.Value.Idx.ToString();
					if(OnRefreshObj != null && node.Value.Idx < TotalCount){
						OnRefreshObj(node.Value.Idx, node.Value.Obj);
					}
					node.Value.Obj.SetActive(node.Value.Idx < TotalCount);
					_elems.AddLast(node);
				}
			}else if(bottomDelta > 0 && bottomDelta - topDelta > CellSize.y * 2){
				for(int i = 0; i < ShowCols; i ++){
					LinkedListNode<ElemData> node = _elems.Last;
					_elems.RemoveLast();
					node.Value.Idx = _elems.First.Value.Idx - 1;
					node.Value.Obj.transform.localPosition = new Vector3(node.Value.Idx % ShowCols * CellSize.x, -node.Value.Idx / ShowCols * CellSize.y, 0);
					node.Value.Obj.name = node.Value.Idx.ToString();
					if(OnRefreshObj != null && node.Value.Idx >= 0){
						OnRefreshObj(node.Value.Idx, node.Value.Obj);
					}
					node.Value.Obj.SetActive(node.Value.Idx >= 0);
					_elems.AddFirst(node);
				}
			}else{
				break;
			}

		}
	}

	private void Awake(){
		
		if(_tempObj){
			_tempObj.SetActive(false);
		}

	}

	private void OnDestroy(){
		LinkedListNode<ElemData> node = _elems.First;
		while(node != null){
			LinkedListNode<ElemData> temp = node.Next;
			Destroy(node.Value.Obj);
			_elems.Remove(node);
			node = temp;
		}
	}


}
