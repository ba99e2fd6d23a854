global using Zenmevel.HotM.ExternalVis;
global using Zenmevel.Front.Logic;
