// Stand-in for a vCenter server (tests and local tries only; the project's code never calls it).
// A short main over the vCenter simulator library that Debian ships in
// golang-github-vmware-govmomi-dev: it builds the simulator's default vCenter inventory
// (datacenter DC0, cluster DC0_C0 of three hosts, standalone host DC0_H0, datastore LocalDS_0,
// two virtual machines on the standalone host and two in the cluster), serves real vim25 SOAP at https://ADDR/sdk with a self-signed
// certificate (or the -tlscert/-tlskey pair given) and prints its URL on the first line of
// standard output. There is no vSAN health service; the clusters have vSAN off.
//
// Build (offline, GOPATH mode):
//   GO111MODULE=off GOPATH=/usr/share/gocode GOPROXY=off go build -o vcsim .
// Run:
//   ./vcsim -l 127.0.0.1:0 -username user -password pass
package main

import (
	"crypto/tls"
	"flag"
	"fmt"
	"log"
	"net/url"
	"os"
	"os/signal"
	"syscall"

	"github.com/vmware/govmomi/simulator"
	"github.com/vmware/govmomi/vim25/methods"
	"github.com/vmware/govmomi/vim25/soap"
	"github.com/vmware/govmomi/vim25/types"
)

// licenseAssignmentManager answers as a real vCenter does: asked for no entity in particular, it
// lists the assignment of every host.
type licenseAssignmentManager struct {
	simulator.LicenseAssignmentManager
}

func (m *licenseAssignmentManager) QueryAssignedLicenses(req *types.QueryAssignedLicenses) soap.HasFault {
	if req.EntityId != "" {
		return m.LicenseAssignmentManager.QueryAssignedLicenses(req)
	}
	body := &methods.QueryAssignedLicensesBody{Res: &types.QueryAssignedLicensesResponse{}}
	for _, host := range simulator.Map.All("HostSystem") {
		body.Res.Returnval = append(body.Res.Returnval, types.LicenseAssignmentManagerLicenseAssignment{
			EntityId:        host.Reference().Value,
			AssignedLicense: simulator.EvalLicense,
		})
	}
	return body
}

func main() {
	listen := flag.String("l", "127.0.0.1:0", "listen address (port 0 picks a free port)")
	username := flag.String("username", "", "the only user name accepted (empty: any non-empty name and password)")
	password := flag.String("password", "", "the only password accepted")
	certFile := flag.String("tlscert", "", "certificate file (PEM); empty: the simulator's own self-signed certificate")
	keyFile := flag.String("tlskey", "", "key file of -tlscert (PEM)")
	flag.Parse()

	model := simulator.VPX()
	if err := model.Create(); err != nil {
		log.Fatal(err)
	}
	defer model.Remove()

	// A real host names itself in config.host and reports its system resource reservation; the
	// simulator's hosts all name "ha-host" and leave the reservation unset.
	for _, entity := range simulator.Map.All("HostSystem") {
		host := entity.(*simulator.HostSystem)
		host.Config.Host = host.Self
		host.SystemResources = &types.HostSystemResourceInfo{
			Key: "host/system",
			Config: &types.ResourceConfigSpec{
				MemoryAllocation: types.ResourceAllocationInfo{Reservation: types.NewInt64(1024)},
			},
		}
	}

	// A real vCenter's license assignment manager has the fixed id "LicenseAssignmentManager".
	assignments := &licenseAssignmentManager{}
	assignments.Self = types.ManagedObjectReference{Type: "LicenseAssignmentManager", Value: "LicenseAssignmentManager"}
	simulator.Map.Put(assignments)
	licenseManager := simulator.Map.Get(types.ManagedObjectReference{Type: "LicenseManager", Value: "LicenseManager"}).(*simulator.LicenseManager)
	licenseManager.LicenseAssignmentManager = &assignments.Self

	tlsConfig := new(tls.Config)
	if *certFile != "" {
		cert, err := tls.LoadX509KeyPair(*certFile, *keyFile)
		if err != nil {
			log.Fatal(err)
		}
		tlsConfig.Certificates = []tls.Certificate{cert}
	}

	model.Service.Listen = &url.URL{Host: *listen}
	if *username != "" {
		model.Service.Listen.User = url.UserPassword(*username, *password)
	}
	model.Service.TLS = tlsConfig

	server := model.Service.NewServer()
	defer server.Close()

	u := *server.URL
	u.User = nil
	fmt.Println(u.String())

	sig := make(chan os.Signal, 1)
	signal.Notify(sig, syscall.SIGINT, syscall.SIGTERM)
	<-sig
}
