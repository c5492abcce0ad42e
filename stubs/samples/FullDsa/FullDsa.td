FullDsa.td
One DSA unit, full calibration
diff, abs and blank ports
1
DSA
Full Calibration
Temp2.tmd
Oven1.ovd
Dout1.dod
-
False
10
2
500
16
False
False
2
7
False
False
127.0.0.2
1001
DsaA.md
-
-
-
-
-
-
-
