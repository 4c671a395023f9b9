-- SQL Server stand-in (stubs/SqlServer/): the tables that getsales and checksales name, and their seed rows.
CREATE TABLE InfinityPOS.psSalesHold (SalesNo TEXT, TerminalID TEXT, TotalDueAmount NUMERIC, CpnyID TEXT, HoldDescr TEXT);
CREATE TABLE InfinityPOS.psSalesItemHold (SalesNo TEXT, InvtID TEXT, Qty NUMERIC, ItemDueAmount NUMERIC, StageSendQty INTEGER);
CREATE TABLE InfinityPOS.psSalesMCHATResponse (TxnData TEXT);
CREATE TABLE InfinitySystem.inInventory (InvtID TEXT, Descr TEXT);

INSERT INTO InfinitySystem.inInventory VALUES ('1001', 'Ус 0.5л'), ('1002', 'Талх'), ('1003', 'Сүү 1л');

INSERT INTO InfinityPOS.psSalesHold VALUES ('S0001', 'T01', 15000, 'DV01', 'QR1001'), ('S0002', 'T02', 2200, 'DV01', 'QR1002');
INSERT INTO InfinityPOS.psSalesItemHold VALUES
  ('S0001', '1001', 2, 10000, 1),
  ('S0001', '1002', 1, 5000, 2),
  ('S0001', '1003', 1, 2200, 0),
  ('S0002', '1003', 1, 2200, 1);
