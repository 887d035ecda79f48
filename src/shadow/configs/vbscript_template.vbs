'==================================================
' Record edit script, generated <#CURRENT_DATE#>
' Run: cscript //nologo script.vbs input.mrk output.mrk
' Saved settings:
<#SAVED_ARGS#>'==================================================

<#NEW VARS#>
Dim obj_FSO, obj_In, obj_Out, obj_Reg
Dim str_Data, Marc_String, bool_record, bool_eof

Set obj_Reg = New RegExp
Set obj_FSO = CreateObject("Scripting.FileSystemObject")
Set obj_In = obj_FSO.OpenTextFile(WScript.Arguments(0), 1)
Set obj_Out = obj_FSO.CreateTextFile(WScript.Arguments(1), True)
Marc_String = ""
bool_record = false

Do
	' The end of the file reads as a blank line, which ends a record still pending.
	bool_eof = obj_In.AtEndOfStream
	If bool_eof Then
		str_Data = ""
	Else
		str_Data = obj_In.ReadLine
	End If
	If Len(Trim(str_Data)) > 0 Then
		bool_record = true
<#MOD FIELD#>
		If Len(str_Data) > 0 Then
			Marc_String = Marc_String & str_Data & vbCrLf
		End If
	ElseIf bool_record = true Then
<#ADD/DELETE FIELD#>
		If Len(Marc_String) > 0 Then
			obj_Out.Write Marc_String & vbCrLf
		End If
		Marc_String = ""
		bool_record = false
	End If
Loop Until bool_eof
obj_In.Close
obj_Out.Close

' The tag of a field line, with LDR ahead of every numeric tag.
Function SortKey(str_Line)
	If Mid(str_Line, 2, 3) = "LDR" Then
		SortKey = ""
	Else
		SortKey = Mid(str_Line, 2, 3)
	End If
End Function

' Sorts the field lines in place by tag; lines of one tag keep their order.
Sub SortListL(arr, int_Upper)
	Dim i, j, str_Item
	For i = 1 To int_Upper
		str_Item = arr(i)
		j = i - 1
		Do While j >= 0
			If SortKey(arr(j)) <= SortKey(str_Item) Then Exit Do
			arr(j + 1) = arr(j)
			j = j - 1
		Loop
		arr(j + 1) = str_Item
	Next
End Sub

' Joins the non-empty items, each followed by the delimiter.
Function CJoin(arr, str_Delimiter)
	Dim i
	CJoin = ""
	For i = 0 To UBound(arr)
		If Len(arr(i)) > 0 Then CJoin = CJoin & arr(i) & str_Delimiter
	Next
End Function
