/*
 * Maps each piece kind to its sprites and connector flags, building a lookup on the first request
 * and falling back to the first list entry, with a warning, when a kind is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BoardPieceConfiguration
{
	public List<BoardKindData> boardData;
	private Dictionary<PiecesPuzzleKind, BoardKindData> _boardDataMap;
	
	public BoardKindData GetPieceData(PiecesPuzzleKind pieceKind)
	{
		BoardKindData localBoardKindData = new BoardKindData();
		
		if (_boardDataMap == null)
		{
			_boardDataMap = new Dictionary<PiecesPuzzleKind, BoardKindData>();
			foreach (BoardKindData boardKind in boardData)
			{
				// Dictionary.Add throws on a repeated key, so each pieceType may appear only once
				// in boardData.
				_boardDataMap.Add(boardKind.pieceType, boardKind);
			}
		}

		if (_boardDataMap.ContainsKey(pieceKind))
		{
			localBoardKindData = _boardDataMap[pieceKind];
		}
		else
		{
			// The fallback needs boardData to hold at least one entry.
			localBoardKindData = boardData[0];
			Debug.LogWarning($"Piece {pieceKind} not found so default value has returned");
		}

		return localBoardKindData;
	}
}

[Serializable]
public class BoardKindData
{
	public Sprite pieceSprite;
	public Sprite connectedSprite;
	public PiecesPuzzleKind pieceType;
	public bool[] _connectors;
}
