VAR playerName = ""

=== Opening ===
#bg: BG_Street
#actor: Vex
Rain drums on the cobbles of the lower town.
Halt! The curfew bell rang an hour ago.
* [Apologise] -> Opening_Apologise
* [Keep walking] -> Opening_Defiant

=== Opening_Apologise ===
#actor: Vex
Polite, at least. That counts for something down here.
-> Opening_Name

=== Opening_Defiant ===
#actor: Vex
Not so fast. I wasn't finished with you.
-> Opening_Name

=== Opening_Name ===
#actor: Vex
Who are you, then? Speak up.
* [Tell him your name] #input: playerName -> Opening_Office

=== Opening_Office ===
#bg: BG_Office
#actor: Vex
{playerName}, is it? Follow me to the guard office.
The town is coming apart, {playerName}. I could use someone who isn't on anyone's payroll.
#scene: TownMap
Vex unrolls a map of the town across his desk.
-> END

=== GuardOffice_1_Vex ===
#bg: BG_Office
#actor: Vex
Back again, {playerName}? Good. I have work for you.
Nola's warehouse on the Thymeria docks was broken into last night.
The mages at the academy want their gate watched, and Caulder in the black market owes half the town.
Pick one. Just don't get yourself killed.
-> END

=== Thymeria_1_Nola ===
#bg: BG_Street
#actor: Nola
You're the one Vex sent? Then listen well.
Thugs took my warehouse. Drive them out and the docks will remember your name.
-> END

=== Mages_1_1 ===
#bg: BG_Office
#actor: Orrin
The academy does not usually ask outsiders for help.
But the guards have closed our gate, and our students are trapped inside.
-> END

=== BlackMarket_1_Caulder ===
#bg: BG_Street
#actor: Caulder
Keep your voice down, friend. Walls have ears in the market.
Someone stole my crates. Bring them back and I'll forget what you owe me.
-> END

=== Thymeria_1_Win ===
#bg: BG_Street
#actor: Nola
The warehouse is ours again. Thank you, {playerName}.
#scene: TownMap
Nola hands you a sealed letter for Vex.
-> END

=== Academy_1_Win ===
#bg: BG_Office
#actor: Orrin
The gate is open and the students are safe.
#scene: TownMap
Orrin bows and closes the academy doors behind you.
-> END

=== BlackMarket_1_Win ===
#bg: BG_Street
#actor: Caulder
My crates, untouched. You're better at this than you look.
#scene: TownMap
Caulder vanishes back into the crowd.
-> END
