Test.td
two DSA units

2
DSA-PTP
Full Calibration
Temp.tmd
Oven.ovd
Dout.dod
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
True
127.0.0.2
1001
Mod.md
-
-
-
-
-
-
-
127.0.0.3
1002
Mod.md
