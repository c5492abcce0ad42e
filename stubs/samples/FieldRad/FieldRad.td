FieldRad.td
One RAD enclosure with two modules, field calibration
diff and gauge ports
1
RAD
Field Calibration
-
-
Dout2.dod
-
False
10
2
500
16
False
False
1
2
False
False
127.0.0.5
2001
RadA.md
RadB.md
-
-
-
-
-
-
