/*
 * Unit tests of the in-memory data model, built directly from keys and elements with no project or
 * definitions behind them. They cover Key encoding, the DataElement row cursor and HasData,
 * validation messages, row deletion across associated columns, paging through PageManager, and
 * iteration over rows and pages. Most assertions rest on cursor state: Value reads and writes the
 * row at RowIndex on the page at PageIndex, and SetAssociatedIndex or a page switch moves that
 * state for several elements at once.
 */
using System;
using System.Collections.Generic;
using BelneLia.BatchPlus.Operations.Commands;
using BelneLia.BatchPlus.Types;
using Xunit;

namespace OperationsUICWPF.Tests
{
    public class CoreModelTests
    {
        /// <summary>
        /// The operation and group type are fixed, so keys made here differ only in group index,
        /// element type ID and Type.
        /// </summary>
        private static Key MakeKey(int nGroupIndex, int nDataElementTypeID, string sType)
        {
            Key k = new Key();
            k.OperationTypeID = 3;
            k.GroupTypeID = 200026;
            k.GroupIndex = nGroupIndex;
            k.DataElementTypeID = nDataElementTypeID;
            // Type accepts only names the Key knows; a name it does not know throws
            // ArgumentException.
            k.Type = sType;
            return k;
        }

        private static DataElement MakeElement(int nDataElementTypeID, TypeValues tv, bool bIsColumn)
        {
            // Every element made here uses group index 0 and type "Value", and is named "E" plus
            // its ID, for example "E3".
            DataElement de = new DataElement(MakeKey(0, nDataElementTypeID, "Value"), "E" + nDataElementTypeID, tv);
            de.IsColumn = bIsColumn;
            return de;
        }

        [Fact]
        public void KeyEncodesDecodesAndAddressesTheElementByBothForms()
        {
            // Decoding the literal gives the field values asserted below, and EncodedKey gives
            // back the same number.
            Key k = new Key(67788878142108485UL);
            Assert.Equal(3, k.OperationTypeID);
            Assert.Equal(200026, k.GroupTypeID);
            Assert.Equal(2, k.GroupIndex);
            Assert.Equal(1, k.SubgroupIndex);
            Assert.Equal(100301, k.DataElementTypeID);
            Assert.Equal("Check", k.Type);
            Assert.Equal(67788878142108485UL, k.EncodedKey);
            // EncodedKeySegmentType is a second numeric form of the same key and differs from
            // EncodedKey.
            Assert.Equal(67788878125331269UL, k.EncodedKeySegmentType);
            Assert.Throws<ArgumentException>(() => k.Type = "Unknown");

            // Only the operation ID is given; the other two arguments can be null for adding
            // elements and looking them up.
            DataOperation dop = new DataOperation(7, null, null);
            DataElement deValue = new DataElement(MakeKey(2, 100, "Value"), "Amount", TypeValues.NUMERIC);
            // This key matches the value element's key in group index and element type ID and
            // differs only in Type.
            DataElement deUnit = new DataElement(MakeKey(2, 100, "UOM"), "AmountUOM", TypeValues.String);
            dop.AddDataElement(deValue);
            dop.AddDataElement(deUnit);
            // Both numeric forms of a key reach the same element, yet the collection still counts
            // 2 at the end, so the two forms are not counted as separate elements.
            Assert.Same(deValue, dop.DataElements[deValue.Key.EncodedKey]);
            Assert.Same(deValue, dop.DataElements[deValue.Key.EncodedKeySegmentType]);

            // The unit partner is found by changing the type of a copy of the key.
            Key kUnit = new Key(deValue.Key.EncodedKeySegmentType);
            // Only the copy is changed; deValue's own key keeps Type "Value".
            kUnit.Type = "UOM";
            Assert.Same(deUnit, dop.DataElements[kUnit.EncodedKeySegmentType]);
            Assert.Equal(2, dop.DataElements.Count);
        }

        [Fact]
        public void RowCursorReadsMissingRowsAsEmptyAndSingleValueElementsKeepOneRow()
        {
            DataElement deColumn = MakeElement(1, TypeValues.String, true);
            // A column element starts with no rows.
            Assert.Equal(0, deColumn.Count);
            deColumn.RowIndex = 0;
            // Reading a row past Count gives null instead of throwing.
            Assert.Null(deColumn.Value);
            deColumn.RowIndex = 2;
            // Writing row 2 grows the column to 3 rows, and the skipped row 1 reads as null.
            deColumn.Value = "c";
            Assert.Equal(3, deColumn.Count);
            deColumn.RowIndex = 1;
            Assert.Null(deColumn.Value);

            DataElement deSingle = MakeElement(2, TypeValues.String, false);
            // A single-value element has one row from the start.
            Assert.Equal(1, deSingle.Count);
            deSingle.RowIndex = 3;
            deSingle.Value = "s";
            // Setting RowIndex 3, writing and calling Add still leave one row, and the value
            // written lands in row 0.
            deSingle.Add();
            deSingle.RowIndex = 0;
            Assert.Equal("s", deSingle.Value);
            Assert.Equal(1, deSingle.Count);

            // An unchecked box and the bare header of an emptied comment are no data.
            deSingle.Value = "{CheckBoxFalse}";
            Assert.False(deSingle.HasData);
            // A bare RTF header with no text counts as no data even when it is marked as a loaded
            // value.
            deSingle.Value = "{\\rtf1 }";
            deSingle.IsLoadedValue = true;
            Assert.False(deSingle.HasData);
            // Once the RTF holds text, the element has data.
            deSingle.Value = "{\\rtf1 Note.}";
            Assert.True(deSingle.HasData);
        }

        [Fact]
        public void ValidateValueRecordsTypeBoundAndRangeMessagesReplacingOnlyItsOwn()
        {
            // A numeric element, so text that is not a number fails the type check.
            DataElement de = MakeElement(1, TypeValues.NUMERIC, false);
            // A message stored under its own key "Other" stands for a different source and must
            // survive every ValidateValue call.
            de.ErrorMessages_Add("Other", CommandEvents.OnEditValueChanged, "kept");
            // "1,234" gives ValidateValue one message of its own next to the kept one, so the
            // count is 2.
            de.Value = "1,234";
            de.ValidateValue();
            Assert.Equal(2, de.ErrorMessages_Count());

            // A valid number above MaximumValue still leaves 2 messages: the earlier message of
            // ValidateValue is replaced by a bound error, and no warning is raised.
            de.Value = "12.5";
            de.MaximumValue = "10";
            de.ValidateValue();
            Assert.Equal(2, de.ErrorMessages_Count());
            Assert.False(de.HasWarnings);

            de.MaximumValue = null;
            BPRange bpr = new BPRange(200026, 0, 1);
            bpr.RangeName = "Operating";
            // RangeFormat holds the enum value cast to long.
            bpr.RangeFormat = (long)BatchRanges.ReferenceRange;
            bpr.LowValue = 0;
            bpr.HighValue = 10;
            de.Ranges.Add(1, bpr);
            // With the maximum cleared, 12.5 is outside the range 0 to 10. That gives a warning
            // instead of an error, and ValidateValue's own error is gone, leaving only "Other".
            de.ValidateValue();
            Assert.Equal(1, de.ErrorMessages_Count("Other"));
            Assert.Equal(1, de.ErrorMessages_Count());
            Assert.Equal(1, de.WarningMessages_Count());

            // With IsToBeValidated off, even "abc" adds no message, and the range warning is
            // cleared too.
            de.IsToBeValidated = false;
            de.Value = "abc";
            de.ValidateValue();
            Assert.False(de.HasWarnings);
            Assert.Equal(1, de.ErrorMessages_Count());
        }

        [Fact]
        public void DeleteRowRemovesTheRowInEveryAssociatedColumnAndReportsIt()
        {
            // Both columns share one list as AssociatedElements, which is what ties their rows
            // together.
            DataElement deFirst = MakeElement(1, TypeValues.String, true);
            DataElement deSecond = MakeElement(2, TypeValues.String, true);
            List<DataElement> lstColumns = new List<DataElement>();
            lstColumns.Add(deFirst);
            lstColumns.Add(deSecond);
            deFirst.AssociatedElements = lstColumns;
            deSecond.AssociatedElements = lstColumns;
            for (int n = 0; n < 3; n++)
            {
                // Add is called on the first column only, yet the second also reaches 3 rows;
                // SetAssociatedIndex moves the cursor of every column to row n, so both writes hit
                // row n.
                deFirst.Add();
                deFirst.SetAssociatedIndex(n);
                deFirst.Value = "a" + n;
                deSecond.Value = "b" + n;
            }
            Assert.Equal(3, deSecond.Count);
            List<string> lstDeleted = new List<string>();
            deSecond.ItemDeleted += delegate(string s) { lstDeleted.Add(s); };
            deSecond.RowIndex = 1;
            // Messages are stored per row, under the row at the cursor.
            deSecond.ErrorMessages_Add("K", CommandEvents.OnEditValueChanged, "row 1");
            deSecond.RowIndex = 2;
            deSecond.ErrorMessages_Add("K", CommandEvents.OnEditValueChanged, "row 2");

            // The row to delete is chosen by moving every associated cursor to row 1.
            deFirst.SetAssociatedIndex(1);
            Assert.True(deFirst.CanDeleteRow());
            // Deleting through the first column removes row 1 from both. The second column reports
            // the value it lost, and the message of row 2 moves up to row 1 while the one of row 1
            // is dropped.
            deFirst.DeleteRow();
            Assert.Equal(2, deFirst.Count);
            Assert.Equal(2, deSecond.Count);
            // Only the second column has a handler, so exactly one deleted value is recorded.
            Assert.Equal(new string[] { "b1" }, lstDeleted.ToArray());
            deSecond.RowIndex = 1;
            Assert.Equal("b2", deSecond.Value);
            Assert.Equal("row 2", new List<DataElementError>(deSecond.ErrorMessages_Messages())[0].Message);
        }

        [Fact]
        public void PagesAreAppendedDeletedAndSwitchedTogether()
        {
            PageManager pm = new PageManager("EmissionModel");
            DataElement deEntries = MakeElement(1, TypeValues.String, false);
            // The entries element drives the pages and, as asserted next, is not paged itself.
            deEntries.IsPageController = true;
            pm.ManagerElement = deEntries;
            DataElement deSingle = MakeElement(2, TypeValues.String, false);
            DataElement deColumn = MakeElement(3, TypeValues.String, true);
            // A managed single-value element becomes paged and, unlike an unpaged one, has 0 rows
            // while no page exists.
            pm.AddManagedElement(deSingle);
            pm.AddManagedElement(deColumn);
            Assert.True(deSingle.IsPaged);
            Assert.False(deEntries.IsPaged);
            Assert.Equal(0, deSingle.Count);

            for (int n = 0; n < 3; n++)
            {
                // Each pass adds an entry row, appends a page, switches to the last page and gives
                // that page its own single value.
                deEntries.Add();
                deEntries.RowIndex = deEntries.Count - 1;
                deEntries.Value = "entry" + n;
                deEntries.PageAppend();
                pm.PageIndex = pm.PageCount - 1;
                deSingle.Value = "p" + n;
            }
            // The column gets data only on the last page; writing row 3 there gives it 4 rows, and
            // PageSize is then 4.
            deColumn.RowIndex = 3;
            deColumn.Value = "last";
            Assert.Equal(3, pm.PageCount);
            Assert.Equal(4, pm.PageSize);

            // Page 1 shows its own single value, and the column is empty on that page.
            pm.PageIndex = 1;
            Assert.Equal("p1", deSingle.Value);
            Assert.Equal(0, deColumn.Count);
            string sDeleted = null;
            deSingle.ItemDeleted += delegate(string s) { sDeleted = s; };
            // PageDelete on the controller removes the current page 1. The single element reports
            // "p1", and the former page 2 slides into index 1 with "p2" and the column's 4 rows.
            // The controller's own 3 entry rows stay.
            deEntries.PageDelete();
            Assert.Equal("p1", sDeleted);
            Assert.Equal(2, pm.PageCount);
            Assert.Equal("p2", deSingle.Value);
            Assert.Equal(4, deColumn.Count);
            Assert.Equal(3, deEntries.Count);
        }

        [Fact]
        public void IterateItemsVisitsEveryRowOfEveryPageAndRestoresTheCursors()
        {
            PageManager pm = new PageManager("P");
            DataElement deColumn = MakeElement(3, TypeValues.String, true);
            pm.AddManagedElement(deColumn);
            // PageAppend called on a managed element adds pages to its manager as well.
            deColumn.PageAppend();
            deColumn.PageAppend();
            pm.PageIndex = 0;
            deColumn.RowIndex = 1;
            deColumn.Value = "a";
            pm.PageIndex = 1;
            deColumn.RowIndex = 0;
            deColumn.Value = "b";
            // The cursor is left on page 1 at row 5 to show that iteration restores it.
            deColumn.RowIndex = 5;

            List<string> lstSeen = new List<string>();
            // Pages are visited in order and, on each page, rows 0 up to Count. Page 0 has 2 rows
            // (row 0 reads empty) and page 1 has one.
            deColumn.IterateItems(() => lstSeen.Add(pm.PageIndex + ":" + deColumn.RowIndex + "=" + deColumn.Value));
            Assert.Equal(new string[] { "0:0=", "0:1=a", "1:0=b" }, lstSeen.ToArray());
            Assert.Equal(1, pm.PageIndex);
            Assert.Equal(5, deColumn.RowIndex);

            DataOperation dop = new DataOperation(1, null, null);
            dop.AddDataElement(deColumn);
            int nVisits = 0;
            // The callback returns true and runs 3 times, once for each row across both pages.
            dop.IterateDataElements(delegate(DataElement de) { nVisits++; return true; }, TypeValues.String, 3);
            Assert.Equal(3, nVisits);
            DataElement deFound = null;
            // Unlike IterateItems, HasStringValue leaves the page cursor on the page where it
            // found the value, so deFound reads "a" right away.
            Assert.True(dop.HasStringValue("a", 3, ref deFound));
            Assert.Equal(0, pm.PageIndex);
            Assert.Equal("a", deFound.Value);
        }
    }
}
