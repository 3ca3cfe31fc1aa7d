(Sample program: a 10 x 5 mm rectangle cut with the laser.)
G90
G00 X0 Y0
M64 P257 (laser on)
M03 S6000 (laser power)
G01 X10 Y0 F3000
G01 X10 Y5
G01 X0 Y5
G01 X0 Y0
M05 (laser power off)
M65 P257 (laser off)
G04 P100
G00 X2 Y1
M30
