ManualDsa.td
One DSA unit, manual calibrator, field calibration
one positive range
1
DSA
Field Calibration
-
-
-
-
False
10
2
500
16
False
False
1
1
False
False
127.0.0.3
1002
DsaM.md
-
-
-
-
-
-
-
